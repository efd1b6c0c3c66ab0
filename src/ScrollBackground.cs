/*
 * Scrolls a background and its first child sideways in an endless loop. It also tints or swaps
 * both sprites together.
 */
using UnityEngine;

public class ScrollBackground : MonoBehaviour
{
	public float speed;

	private float threshold;
	private float scrollPosX;

	private Transform trans;

	public Sprite[] background;
	
	
	void Start()
	{
		trans = this.transform;
		
		// Start offset is the child's local x negated. If the child sits at 20, scrolling starts
		// at -20.
		threshold = transform.GetChild(0).localPosition.x * -1;
		
		
		scrollPosX = threshold;
	}
	
	void Update () 
	{

		scrollPosX += speed * Time.deltaTime;
		// Once past zero, it snaps back to the start so the pair tiles seamlessly.
		if(scrollPosX > 0)
		{
			scrollPosX = threshold;
		}
		
		transform.position = new Vector3(scrollPosX, 0 , 4);
	}

	public void BackgroundRed(bool yes)
	{
	
		if(yes)
		{
			GetComponent<SpriteRenderer>().color = Color.red;
			
			transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.red;
			
		}else
		{
			GetComponent<SpriteRenderer>().color = Color.white;
			
			transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
		}
	
	}

	/// <summary>
	/// stage indexes the sprite array directly, so it must be below background.Length.
	/// </summary>
	public void ChangeBackground( int stage)
	{
		
		GetComponent<SpriteRenderer>().sprite = background[stage];
		
		transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = background[stage];
}

}
