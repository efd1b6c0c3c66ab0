using UnityEngine;

/// <summary>
/// The script on a leaderboard row: shows one player's place, name, country, score and picture.
/// </summary>
public class PlaceClass : MonoBehaviour
{
	public UILabel PositionLabel;
	public UILabel NameLabel;
	public UILabel CountryLabel;
	public UILabel ScoreLabel;
	public UITexture Picture;

	public void Build(string name, string country, string score, string position, Texture texture)
	{
		NameLabel.text = name;
		CountryLabel.text = country;
		ScoreLabel.text = score;
		PositionLabel.text = position;
		Picture.mainTexture = texture;
	}
}
