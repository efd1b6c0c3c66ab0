/*
 * Holds one player's ranking record: name, location, ID, score text, picture, texture and
 * position.
 */
using UnityEngine;

public class Player
{
	public string Name;
	public string City;
	public string Country;
	public string ID;
	public string Score = "0";
	public string Picture;
	public int Position = 99;
	public int RealPosition;
	public Texture Texture;
	
	public Player()
	{
		
	}
	
	public Player(string name, string city, string country, 
	              string id, string score, string picture, int position, Texture texture)
	{
		Name = name;
		City = city;
		Country = country;
		ID = id;
		Score = score;
		Picture = picture;
		Position = position+1;
		Texture = texture;
	}

	/// <summary>
	/// Stores the zero-based rank in RealPosition and the one-based rank in Position. For example,
	/// a value of 0 gives Position 1.
	/// </summary>
	public int SetPosition
	{
		set
		{
			Position = value+1;
			RealPosition = value;
		}
	}
}
