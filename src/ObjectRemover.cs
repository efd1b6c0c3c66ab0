using UnityEngine;

public class ObjectRemover: MonoBehaviour
{
	Game game = null;
	
	void Start()
	{
		game = FindObjectOfType(typeof(Game)) as Game;
	}
	
	//now to destroy the objects that hit the wall.
	void OnCollisionEnter2D(Collision2D coll)
	{
		
		
		// Anything that touches this wall is removed and counted as one fewer live enemy.
		Destroy(coll.gameObject); //destroys enemy
		game.enemyHeadCount --;
		
	}
}
