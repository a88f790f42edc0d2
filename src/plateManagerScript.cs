/*
 * Burns a grid of floor plates in timed waves, and each wave is read from a texture whose pixels
 * map one-to-one onto the plates. Start sorts the plates into grid order, caches their
 * plateScripts and, after two seconds, starts the first startBurn cycle. Each cycle ends by
 * setting m_newBurn, which Update turns into the next cycle while m_burnOn holds. Update also
 * damages players and enemies standing on damaging plates. advanceState changes the texture set,
 * the timing and the burn-under-players mode for each stage.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class plateManagerScript : MonoBehaviour
{
	/// <summary>
	/// Plates in grid order; index n here, in m_plateScripts and in m_colourSample refers to the
	/// same plate.
	/// </summary>
	GameObject[] m_plateList = null;
	plateScript[] m_plateScripts = null;
	public Transform m_plates = null;

	public GameObject m_turret = null;

	Color32[] m_colourSample = null;
	private int m_plateCount = 0;
	private int m_textureNumber = 0;
	private int m_patternSetNumber = 0;

	float m_burnTime = 0;
	public float m_minBurnTime = 0.0f;
	
	bool m_burnOn = true;
	/// <summary>
	/// Set when a cycle finishes; Update clears it and starts the next cycle only while m_burnOn is
	/// true, and otherwise it stays set.
	/// </summary>
	bool m_newBurn = false;
	
	public int m_playerDamageCount = 1;
	public float m_playerDamageInterval = 0.025f;
	public float m_enemyDamageInterval = 0.1f;

	Transform[] m_playerPositions = null;
	Transform[] m_enemyPositions = null;
	
	bool m_burnPlayerPositions = false;

	int m_plate = 0;

	float m_playerTimer = 0;
	float m_enemyTimer = 0;

	public int m_width = 0;
	public int m_height = 0;

	float m_timeBetweenBurns = 2;

	public float m_timeBetweenBurnsOne = 2.0f;
	public float m_timeBetweenBurnsTwo = 2.0f;
	public float m_timeBetweenBurnsThree = 2.0f;
	public float m_timeBetweenBurnsFour = 2.0f;
	public float m_timeBetweenBurnsFive = 2.0f;

	public Texture2D[] m_textureSetOne, m_textureSetTwo, m_textureSetThree, m_textureSetFour, m_textureSetFive = null;
	// Use this for initialization
	IEnumerator Start()
	{
		m_playerPositions = new Transform[GameObject.FindGameObjectsWithTag( "player" ).Length];

	    int i=0;
		foreach ( GameObject p in GameObject.FindGameObjectsWithTag( "player" ) )
			m_playerPositions[i++] = p.transform; // this array is not altered from now, could statically declare as a single value instead of an array.
	
		m_timeBetweenBurns = m_timeBetweenBurnsOne;
		sortBlocks();

		m_plateCount = m_plateList.Length;
		m_plateScripts = new plateScript[m_plateList.Length];

		for(int j = 0; j < m_plateList.Length; j++)
		{
			m_plateScripts[j] = (plateScript) m_plateList[j].GetComponent( typeof( plateScript ) );
		}

		yield return new WaitForSeconds( 2 );
		StartCoroutine( startBurn() );
	}
	
	// Update is called once per frame
	void Update()
	{
		//------------------- Damage State --------------------------------
		bool DAMAGE_STATE = true;
		//-----------------------------------------------------------------

		//------------------- Toggle Burn state ----------------------------
        if (m_newBurn && m_burnOn)
        {
			m_newBurn = false;
			StartCoroutine( startBurn() );
        }
		
		// While this is enabled, each frame asks the plate under every player to burn after 0.1 s
		// for 0.5 s; a plate that is already burning ignores the request.
		if(m_burnPlayerPositions == true)
		{
			foreach(Transform t in m_playerPositions)
			{
				m_plate = getPlate(t.position);
				StartCoroutine(m_plateScripts[m_plate].burn( 0.1f, 0.5f ));
			}
		}
		m_playerTimer+=Time.deltaTime;
		m_enemyTimer+=Time.deltaTime;


		// Subtracting the interval keeps the leftover time, but at most one damage pass runs per
		// frame.
		if(m_playerTimer > m_playerDamageInterval)
		{
			foreach(GameObject p in GameObject.FindGameObjectsWithTag("player"))
			{
				if(m_plateScripts[getPlate(p.transform.position) ].getDamageState() == DAMAGE_STATE)
					p.GetComponent<cactus_behaviour>().InflictDamage(m_playerDamageCount);
			}
			m_playerTimer -= m_playerDamageInterval;
		}

		if(m_enemyTimer > m_enemyDamageInterval)
		{
			foreach(GameObject p in GameObject.FindGameObjectsWithTag("enemy"))
			{
				if(m_plateScripts[getPlate(p.transform.position)].getDamageState() == DAMAGE_STATE)
					p.SendMessage("ParticleCollision", gameObject);
			}
			m_enemyTimer -= m_enemyDamageInterval;
		}

		GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>().refreshSpawnEmitterList();
	}

	/// <summary>
	/// Treats the grid as m_width by m_height one-unit plates centred on the origin, with rows
	/// along z, and clamps off-grid positions to the edge. Example for a 20 by 20 grid: position
	/// (0.4, 0, -3.6) gives row round(6.4) = 6, times 20 is 120, plus column round(10.4) = 10, so
	/// the index is 130.
	/// </summary>
	public virtual int getPlate(Vector3 _position)
	{
		//find the index of the plate under the given position
		int row = (Mathf.Clamp(Mathf.RoundToInt(_position.z+Mathf.Floor(m_height/2)), 0, m_height-1)*(int)m_width);
		int column = Mathf.Clamp(Mathf.RoundToInt(_position.x+Mathf.Floor(m_width/2)), 0, m_width-1);
		return (column + row);
	}

	/// <summary>
	/// Inverting each pixel's green and red values and dividing by ten gives the plate's delay and
	/// duration in seconds; pixels with both values at zero are skipped. Example: g 155 and r 205
	/// give a 10 s delay, a 5 s burn and an m_burnTime of 15. The texture needs at least one pixel
	/// per plate.
	/// </summary>
	public virtual IEnumerator startBurn()
	{
		m_burnTime = 0;
		setPattern();

		int count = 0;

		//i have to loop through plates and set the burn on the ones that are in the texture //SETTINGS
		foreach(plateScript s in m_plateScripts)
		{
			//using green channel as elevation of plates
			if((m_colourSample[count].g > 0) || (m_colourSample[count].r > 0))
			{
				float greenValue = ((m_colourSample[count].g * -1) + 255);
				float redValue = ((m_colourSample[count].r * -1) + 255);
				
				StartCoroutine(m_plateScripts[count].burn( greenValue / 10, redValue / 10)); //SETTINGS
				
				if(((greenValue +redValue) / 10) > m_burnTime)
					m_burnTime = ((greenValue +redValue) / 10); //SETTINGS
			}
			count++;
		}

		yield return new WaitForSeconds( m_burnTime + m_minBurnTime );
		yield return new WaitForSeconds( m_timeBetweenBurns );
		m_newBurn = true;
	}

	/// <summary>
	/// Wraps m_textureNumber to zero once it passes the end of the set, then advances it, so a
	/// three-texture set plays 0, 1, 2, 0. GetPixels32 reads rows from the bottom left, which
	/// matches the sortBlocks order when the texture is m_width by m_height.
	/// </summary>
	public virtual void setPattern()
	{
		switch(m_patternSetNumber) //SETTINGS
		{
			case 0:
				if(m_textureNumber >= m_textureSetOne.Length)
					m_textureNumber = 0;
				m_colourSample = m_textureSetOne[m_textureNumber].GetPixels32();
			break;
			case 1:
				if(m_textureNumber >= m_textureSetTwo.Length)
					m_textureNumber = 0;
				m_colourSample = m_textureSetTwo[m_textureNumber].GetPixels32();
			break;
			case 2:
				if(m_textureNumber >= m_textureSetThree.Length)
					m_textureNumber = 0;
				m_colourSample = m_textureSetThree[m_textureNumber].GetPixels32();
			break;
			case 3:
				if(m_textureNumber >= m_textureSetFour.Length)
					m_textureNumber = 0;
				m_colourSample = m_textureSetFour[m_textureNumber].GetPixels32();
			break;
			case 4:
				if(m_textureNumber >= m_textureSetFive.Length)
					m_textureNumber = 0;
				m_colourSample = m_textureSetFive[m_textureNumber].GetPixels32();
			break;
		}
		
		m_textureNumber++;
	}

	public virtual IEnumerator advanceState(int _state)
	{
		switch(_state)
		{
			case 1:
				m_patternSetNumber = 1; //SETTINGS
				m_textureNumber = 0;
				m_timeBetweenBurns = m_timeBetweenBurnsTwo;
			break;
			case 2:
				m_patternSetNumber = 2; //SETTINGS
				m_textureNumber = 0;
				m_timeBetweenBurns = m_timeBetweenBurnsThree;
			break;
			case 3:
				m_burnOn = false;

				m_turret.SetActive(false);

				// With m_burnOn false, Update no longer clears m_newBurn, so this loop ends once
				// the running cycle finishes and the flag is left set.
				while(!m_newBurn)
					yield return new WaitForSeconds( 0.1f );

				m_burnPlayerPositions = true; //SETTINGS
			break;
			case 4:
				m_burnPlayerPositions = false; //SETTINGS

				m_turret.SetActive(true);

				yield return new WaitForSeconds( 2.051f );

				m_patternSetNumber = 3; //SETTINGS
				// m_newBurn is still set from case 3, so the next Update starts a cycle at once.
				m_burnOn = true;
				m_textureNumber = 0;
				m_timeBetweenBurns = m_timeBetweenBurnsFour;
			break;
			case 5:
				m_patternSetNumber = 4; //SETTINGS
				m_burnPlayerPositions = true;

				m_textureNumber = 0;
				m_timeBetweenBurns = m_timeBetweenBurnsFive;
			break;
			case 6:
				m_burnPlayerPositions = false;
				m_burnOn = false;
				m_timeBetweenBurns = 2;
			break;
		}
	}

	/// <summary>
	/// Insertion sort by x plus 20 times z, which orders plates by z row and then by x; rows stay
	/// separate while they are one unit apart and x spans less than 20 units.
	/// </summary>
	public virtual void sortBlocks()
	{
		m_plateList = new GameObject[m_plates.childCount];

		GameObject key = null;
		
		int index = 0;

		foreach(Transform t in m_plates)
		{
			m_plateList[index] = t.gameObject;
			index++;
		}
		
		for(int i = 1; i < m_plateList.Length; i++)
		{
			key = m_plateList[i];
			int j = i -1;
			bool placed = false;
			while(placed == false)
			{
				if(m_plateList[j].transform.position.x + (m_plateList[j].transform.position.z*20) > key.transform.position.x + (key.transform.position.z*20))
				{
					m_plateList[j+1] = m_plateList[j];
					j--;
					if(j<0)
						placed = true;
				}
				else
					placed = true;
			}
			m_plateList[j+1] = key;
		}
	}
}
