/*
 * Drives the race scene's visuals from GameManager events that Construct subscribes to: road
 * animator triggers and parameters, terrain object sets, and the palettes of the player car and of
 * the one visible enemy model. Each palette of four colours is written to _ColPal1–4 on the car's
 * material, and each car's second colour is reported back to the game manager. PlayerColour
 * remembers the player's palette index so the enemy can be given a different one.
 */
using UnityEngine;
using Zenject;

public class RoadVisualsView : MonoBehaviour
{
    [SerializeField] private Transform playerCar;
    [SerializeField] private Transform EnemyCar;
    [SerializeField] private Animator RoadVisualsAnimotor;
    [SerializeField] private GameObject[] ForestVisuals;
    [SerializeField] private GameObject[] DesertVisuals;

    [SerializeField] private CarColourList[] CarColour;
    [Inject] private GameManager _gameManager;

    private void Start()
	{
		// The player's renderer sits on the car's second child; reading .material gives that
		// renderer its own material instance, so the recolour touches only it. Palette 2 matches
		// PlayerColour's starting value.
		Material material = playerCar.GetChild(1).GetComponent<Renderer>().material;
		material.SetColor("_ColPal1", CarColour[2].colour1);
		material.SetColor("_ColPal2", CarColour[2].colour2);
		material.SetColor("_ColPal3", CarColour[2].colour3);
		material.SetColor("_ColPal4", CarColour[2].colour4);
		_gameManager.SetColourOfPlayerCar(CarColour[2].colour2);
	}

    [Inject]
    public void Construct(GameManager gameManager)
    {
        gameManager.OnRoadUpdate.AddListener(UpdateAnimations);
        gameManager.EnemyCarChanged.AddListener(SetEnemyCarSprite);
        gameManager.StartRace.AddListener(PlayStartLight);
        gameManager.ResetRaceVisuals.AddListener(ResetVisuals);
        gameManager.RaceFinishLine.AddListener(FinishLine);
        gameManager.RollTheScore.AddListener(RollScore);
        gameManager.PlsUnrollTheScore.AddListener(UnrollScore);
        gameManager.ChangePlayerColour.AddListener(PlayerColourChange);
        gameManager.ChangeTerrain.AddListener(SetVisualStyle);
    }

public void SetVisualStyle(int StyleSet)
	{
		//start by collapsing all sets 
		for (int i = 0; i < ForestVisuals.Length; i++)
		{
			Debug.Log("Switching off object no. " + i.ToString());
			ForestVisuals[i].SetActive(false);
		}
		for (int i = 0; i < DesertVisuals.Length; i++)
		{
			DesertVisuals[i].SetActive(false);
		}

		// 1 shows the desert set; 0 and any other value show the forest set.
		switch (StyleSet)
		{
			case 0: 
				for (int i = 0; i < ForestVisuals.Length; i++)
				{
					ForestVisuals[i].SetActive(true);
				}
				break;
			case 1:
				for (int i = 0; i < DesertVisuals.Length; i++)
				{
					DesertVisuals[i].SetActive(true);
				}
				break;
			default:
				for (int i = 0; i < ForestVisuals.Length; i++)
				{
					ForestVisuals[i].SetActive(true);
				}
				break;
				
		}
	}
	
    public void PlayStartLight()
    {
        RoadVisualsAnimotor.SetTrigger("Start");
    	
    }

    public void ResetVisuals()
    {
		// Turning the animator off and on returns it to its default state before the Reset trigger
		// is set.
		RoadVisualsAnimotor.enabled = false;
		RoadVisualsAnimotor.enabled = true;
		RoadVisualsAnimotor.SetTrigger("Reset");
    }

    public void FinishLine()
    {
        RoadVisualsAnimotor.SetTrigger("Finish");
    }

    public void RollScore()
    {
		RoadVisualsAnimotor.SetBool("RollScore",true);
    }
    public void UnrollScore()
    {
		RoadVisualsAnimotor.SetBool("RollScore",false);
    }

    public void UpdateAnimations(float playerSpeed, float opponentDistance)
    {
		// The opponent distance is shifted by 3 and the speed halved, so speed 40 sets
		// PlayerCarSpeed to 20.
		RoadVisualsAnimotor.SetFloat("OpponentCarDistance", opponentDistance + 3);
        RoadVisualsAnimotor.SetFloat("PlayerCarSpeed", playerSpeed/2);
    }

    public void PlayerColourChange( int CarColourCode)
	{
		// Modulo wraps the code into the palette list: with 5 palettes, 7 becomes 2.
		CarColourCode = CarColourCode % CarColour.Length;
		Material material = playerCar.GetChild(1).GetComponent<Renderer>().material;
		material.SetColor("_ColPal1", CarColour[CarColourCode].colour1);
		material.SetColor("_ColPal2", CarColour[CarColourCode].colour2);
		material.SetColor("_ColPal3", CarColour[CarColourCode].colour3);
		material.SetColor("_ColPal4", CarColour[CarColourCode].colour4);
		_gameManager.SetColourOfPlayerCar(CarColour[CarColourCode].colour2);
		PlayerColour = CarColourCode;
		// If an enemy model is already active nothing more happens; only when none is active is
		// the enemy reshown, as the first model.
		foreach (Transform child in this.EnemyCar)
		{
			if (child.gameObject.activeSelf)
			{
				return;
			}
		}
		SetEnemyCarSprite(0);
	}

    public void SetEnemyCarSprite(int enemyCarID)
	{
		int enemyColour;
		foreach (Transform child in this.EnemyCar)
		{
			child.gameObject.SetActive(false);
		}
		// enemyCarID is a child index of the enemy root, and every other model is hidden first.
		Transform trans = this.EnemyCar.GetChild(enemyCarID);
		trans.gameObject.SetActive(true);
		Material material = trans.GetComponent<Renderer>().material;
		// Random.Range with ints excludes the upper bound, so the roll runs from 0 to Length − 2.
		// A roll equal to the player's index moves up by one, so with two or more palettes the
		// enemy never shares it: with 5 palettes and the player on 2, a roll of 2 becomes 3.
		enemyColour = Random.Range(0, CarColour.Length - 1);
		if(enemyColour == PlayerColour)
		{
			enemyColour = (enemyColour + 1) % CarColour.Length;
		}
		material.SetColor("_ColPal1", CarColour[enemyColour].colour1);
		material.SetColor("_ColPal2", CarColour[enemyColour].colour2);
		material.SetColor("_ColPal3", CarColour[enemyColour].colour3);
		material.SetColor("_ColPal4", CarColour[enemyColour].colour4);
		_gameManager.SetColourOfEnemyCar(CarColour[enemyColour].colour2);
	}
		
		private int PlayerColour = 2;
		
		[System.Serializable]
		public struct CarColourList{
			public Color colour1;
			public Color colour2;
			public Color colour3;
			public Color colour4;
		}
}
