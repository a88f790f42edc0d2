/*
 * Runs a scripted tutorial as a state machine that Update drives each frame. Start hands the
 * camera and avatar to an intro animation. cactusAnimFinished then starts AdvanceTutorial, which
 * fades out the current objectives, sets up spawning and items, and shows a dialogue carrying a
 * result key. DialogueResult maps that key to new objectives and a tutorialState value. Update
 * then polls the avatar and level to tick those objectives, and starts the next AdvanceTutorial
 * once they are ticked and advanceState has reported the enemy wave complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class tutorialManager : MonoBehaviour
{
    public GUISkin tutorialSkin;
    public Texture2D objectiveUnticked;
    public Texture2D objectiveTicked;

    private cactus_behaviour avatarScript;
    private Transform avatarPosition;
    private LevelManager levelScript;

    /// <summary>
    /// Stays 0 while AdvanceTutorial is fading or showing dialogue, so Update's switch does nothing
    /// until DialogueResult sets it to 1 through 5.
    /// </summary>
    private int tutorialState = 0;

    //objectives
    private List<string> ObjectiveText = new List<string> ( );
    /// <summary>
    /// Objective state codes: 0 fading in, 1 shown, 2 ticking, 3 ticked, 4 fading out. Update
    /// removes an entry when it would reach 5.
    /// </summary>
    private List<int> ObjectiveState = new List<int> ( );
    private List<float> ObjectiveFade = new List<float> ( );
    private Vector3 moveLastPos;
    private float[] moveCheck = new float [4];
    private bool[] aimCheck = new bool [8];
    private float fireCheck = 0.0f;
    private bool voltCheck = false;
    /// <summary>
    /// Starts at 60 so the first comparison in state 4 has a previous value; after that it holds
    /// the level time from the last frame.
    /// </summary>
    private float timeCheck = 60.0f;
    private int powerupCheck = 0;
    private GameObject[] targetLightCheck = new GameObject [0];
    private GameObject[] targetHeavyCheck = new GameObject [0];

    //camera move to cactus
    public Transform cameraFollow;
    public Transform cameraTarget;
    private HUDBehaviour hudScript;
    private bool spawnWaveComplete;
    private EnemySpawnManager spawnManager;

    //New geometry
    public Transform guard_geometry;    

    /// <summary>
    /// Item dispensing is disabled here and stays off until AdvanceTutorial step 5 turns it back
    /// on.
    /// </summary>
    public virtual void Start ( )
	{
        //store stuff
        avatarScript = ( cactus_behaviour ) GameObject.FindWithTag ( "player" ).GetComponent ( typeof ( cactus_behaviour ) );
        avatarPosition = GameObject.FindWithTag ( "player" ).transform;
		levelScript = ( LevelManager ) GameObject.Find ( "LevelManager" ).GetComponent ( typeof ( LevelManager ) );
        hudScript = ( HUDBehaviour ) GameObject.FindWithTag ( "hud" ).GetComponent ( typeof ( HUDBehaviour ) );
		
		targetLightCheck = GameObject.FindGameObjectsWithTag ( "targetLight" );
		targetHeavyCheck = GameObject.FindGameObjectsWithTag ( "targetHeavy" );

		print ( "in tutorial manager" );

        // Stretches the fader texture over the whole screen in pixels.
        GameObject.Find ( "fader" ).guiTexture.pixelInset = new Rect ( 0, 0, Screen.width, Screen.height );

        //camera moves to the cactus
        hudScript.setTutorialState ( 2 );
        levelScript.setTutorialState ( 2 );

        StartCoroutine ( ( ( cameraMoverBehaviour ) GameObject.Find ( "Main Camera Mover" ).GetComponent ( typeof ( cameraMoverBehaviour ) ) ).setFollowAnimation ( cameraFollow, cameraTarget, 15.5f ) );
        StartCoroutine ( avatarScript.playAnimation ( "tutorial", gameObject ) );

        avatarScript.setSilhouetteEnable ( false );        

        spawnManager = ( EnemySpawnManager ) GameObject.FindWithTag ( "spawnmanager" ).GetComponent ( typeof ( EnemySpawnManager ) );

        GameObject.Find ( "itemManager" ).GetComponent<itemSpawnBehaviour> ( ).setDispenseDisabled ( true );               
        
    }

    /// <summary>
    /// Ends the intro sequence by restoring the silhouette and starting tutorial step 1.
    /// </summary>
    public virtual void cactusAnimFinished ( )
    {
        //play incident report & objectives1
        avatarScript.setSilhouetteEnable ( true );
        StartCoroutine ( AdvanceTutorial ( 1 ) );
    }
    
    /// <summary>
    /// Each new objective starts in state 0 with a fade of 1, so it fades in over about one second.
    /// </summary>
    public virtual void AddObjective ( string text )
    {
        ObjectiveText.Add ( text );
        ObjectiveState.Add ( 0 );
        ObjectiveFade.Add ( 1.0f );
        ObjectiveFade.Add ( 1.0f );
    }

    /// <summary>
    /// Only states 0, 2 and 4 are timed. The fade counts down from 1 and advances the state when it
    /// drops below 0, so at 60 fps each step takes about 60 frames. When state 4 ends, the entry is
    /// removed and i is stepped back so the shifted next entry is not skipped.
    /// </summary>
    public virtual void Update ( )
    {
        for ( int i = 0; i < ObjectiveText.Count; i++ )
	        if ( ObjectiveState [i] == 0 || ObjectiveState [i] == 2 || ObjectiveState [i] == 4 ) 
	        {
		        ObjectiveFade [i] -= Time.deltaTime;
		        if ( ObjectiveFade [i] < 0 ) 
		        {
			        ObjectiveFade [i] = 1.0f;
			        ObjectiveState [i] = ObjectiveState [i] + 1;
			        if ( ObjectiveState [i] == 5 ) 
			        {
				        ObjectiveText.RemoveAt ( i );
				        ObjectiveState.RemoveAt ( i );
				        ObjectiveFade.RemoveAt ( i );
				        i--;
			        }
		        }
	        }		

		switch ( tutorialState ) 
        {
		// Tutorial states 1 to 5 are only set by DialogueResult after it adds their objectives, so
		// the index reads below always have entries.
		case 1: //first objectives showed up

            //check for movement
            if ( ObjectiveState [0] < 2 ) 
            {
                // moveLastPos is refreshed at the end of every Update, so this is the movement
                // over a single frame.
                Vector3 move = ( avatarPosition.position - moveLastPos );

                // Each slot sums distance in one direction: [0] is -x, [1] is -z, [2] is +x and
                // [3] is +z. The move objective ticks once the four sums together exceed 2 units.
                if ( move.x >= 0 ) { }
                else moveCheck [0] -= move.x;
                if ( move.z >= 0 ) { }
                else moveCheck [1] -= move.z;
                if ( move.x <= 0 ) { }
                else moveCheck [2] += move.x;
                if ( move.z <= 0 ) { }
                else moveCheck [3] += move.z;

                if ( ! ( moveCheck [0] + moveCheck [1] + moveCheck [2] + moveCheck [3] <= 2 ) )
                    ObjectiveState [0] = 2;
            }

            //firing
            if ( ObjectiveState [1] < 2 )
            { 
                // Counts seconds spent firing. The fire objective ticks after more than 0.25 s.
                if ( avatarScript.getFiring ( ) )  
                    fireCheck += Time.deltaTime;
                if ( ! ( fireCheck <= 0.25f ) )
                    ObjectiveState [1] = 2;
            }                

            //advance tutorial
            if ( ObjectiveState [0] == 3 && ObjectiveState [1] == 3 && spawnWaveComplete )
                StartCoroutine ( AdvanceTutorial ( 2 ) );
			
		// AdvanceTutorial clears spawnWaveComplete and tutorialState before its first yield, so
		// this check starts the coroutine only once.
		break;
		
		case 2: //objectives 2 showed up

            // Ticks as soon as the avatar's rank level is above 0.
            if ( ( ObjectiveState [0] < 2 ) && avatarScript.getRankLevel ( ) > 0 )
                ObjectiveState [0] = 2;

            //advance tutorial
            if ( ( ObjectiveState [0] >= 2 ) && spawnWaveComplete )
                StartCoroutine ( AdvanceTutorial ( 3 ) );
            else if ( ObjectiveState [0] >= 2 )
                spawnManager.endCurrentWave ( );
            else if ( spawnWaveComplete && ( avatarScript.checkVoltsLeft ( ) > GameObject.FindGameObjectsWithTag ( "volt" ).Length ) )
            {                
                spawnManager.resetPreviousWave ( );
                spawnWaveComplete = false;
            }
			
		break;

        case 3: //objectives 3 showed up

            //switch to secondary  
            if ( ( ObjectiveState [0] < 2 ) && avatarScript.getCharacterState ( ) == (int)avatarState.weaponChange )
                ObjectiveState [0] = 2;

            //use secondary weapon on the enemy
            if ( ( ObjectiveState [1] < 2 ) && spawnWaveComplete )
            {
                // Only a wave finished while the avatar's weapon uses fuel counts. Otherwise the
                // wave is reset and spawnWaveComplete cleared so it plays again.
                if ( avatarScript.getWeaponUsesFuel ( ) ) ObjectiveState [1] = 2;
                else
                { 
                    spawnManager.resetPreviousWave ( );
                    spawnWaveComplete = false;
                }
            }

            //advance tutorial
            if ( ObjectiveState [0] == 3 && ObjectiveState [1] == 3 && spawnWaveComplete )
                StartCoroutine ( AdvanceTutorial ( 4 ) );

        break;

        case 4:

            //battery is low, wait until the time goes up
            if ( ObjectiveState [0] < 2 )
            {
                // Ticks on any frame where the level time is higher than the previous frame's. For
                // example, 42 followed by 47 ticks, while a steadily falling time never does.
                if ( System.Convert.ToSingle ( levelScript.getTime ( ) ) > timeCheck )
                    ObjectiveState [0] = 2;

                timeCheck = System.Convert.ToSingle ( levelScript.getTime ( ) );
            }

            //advance tutorial
            if ( ObjectiveState [0] == 3 && spawnWaveComplete )
                StartCoroutine ( AdvanceTutorial ( 5 ) );
            else if ( spawnWaveComplete && GameObject.FindGameObjectsWithTag ( "time" ).Length == 0 && ( ObjectiveState [0] < 2 ) )
            {                
                spawnManager.resetPreviousWave ( );
                spawnWaveComplete = false;
            }            

        break;
    
        case 5:

            //destroy the remaining enemies
            if ( ( ObjectiveState [0] < 2 ) && spawnWaveComplete )
            {
                ObjectiveState [0] = 2;
            }

            //advance tutorial
            if ( ObjectiveState [0] == 3 )
                StartCoroutine ( AdvanceTutorial ( 6 ) );
            
        break;
		}
		moveLastPos = avatarPosition.position;
	}

    /// <summary>
    /// Every objective is set to fading-out. fadeNeeded becomes true only if the loop ran at least
    /// once. The 1.2 s wait outlasts the one-second fade, so the old entries are removed before
    /// DialogueResult adds new ones.
    /// </summary>
    public virtual IEnumerator AdvanceTutorial ( object nextState ) 
    {            		
        spawnWaveComplete = false;

        tutorialState = 0;
        bool fadeNeeded = false;

        for ( int i = 0; i < ObjectiveText.Count; fadeNeeded = true, i++ )
            ObjectiveState [i] = 4;

        if ( fadeNeeded )
            yield return new WaitForSeconds ( 1.2f );

        // Most cases end with a DialogueEx whose last argument is one of the keys handled in
        // DialogueResult. Case 3 reaches its key through waitForEnemy.
        switch ( System.Convert.ToInt32 ( nextState ) ) 
        {
            case 1:
                //I was just put on patrol
                
                avatarScript.SetTutorialState ( 2 );

                guard_geometry.gameObject.SetActive(false);

                avatarScript.DialogueEx ( "The nav computer crashed me into a spaceship!\nNow I have to put that on the incident report\n and no one is going to believe it.", 0.0f, null, null );
                avatarScript.DialogueEx ( "... also, these robots are looking at me.", -1, gameObject, "objectives1" );
            break;

            case 2:					
                avatarScript.SetTutorialState ( 2 );
                spawnManager.setSpawnEnabled ( true );                

                avatarScript.DialogueEx ( "[The enemy are dropping weapon energy]\n[Collect them to power up]", -1, gameObject, "objectives2" );                
            break;
        
            case 3:
                avatarScript.SetTutorialState ( 1 );
                spawnManager.setSpawnEnabled ( true );

                StartCoroutine ( waitForEnemy ( ) );               
            break;

            case 4:               
                // From here the HUD and level leave the tutorial state 2 they were given in Start.
                hudScript.setTutorialState ( 0 );
                levelScript.setTutorialState ( 1 );
                GameObject.Find ( "itemManager" ).GetComponent<itemSpawnBehaviour> ( ).dopeTimeDispenser ( );

                avatarScript.Dialogue ( "[Secondary weapons overheat]\n[Switch back to let them cool]" );
                avatarScript.DialogueEx ( "[My battery level is low, look for battery energy]", -1, gameObject, "objectives4" );                
            break;

            case 5:
                // Re-enables the item dispensing that Start disabled.
                GameObject.Find( "itemManager" ).GetComponent<itemSpawnBehaviour> ( ).setDispenseDisabled ( false );
                GameObject.Find ( "itemManager" ).GetComponent<itemSpawnBehaviour> ( ).dopePowerupDispenser ( 3 );

                avatarScript.DialogueEx ( "[Pickups will drop from enemies]\n[Collect them to gain an advantage]", -1, gameObject, "objectives5" );
            break;

        }        
    }    

    //when the spawnWave reached this state, it knows its complete
    public virtual void advanceState ( int value )
    {
        // Any value other than 1 is ignored. Value 1 stops spawning and marks the wave complete,
        // which the Update checks wait on.
        if ( value == 1 )
        {            
            spawnManager.setSpawnEnabled ( false );
            spawnWaveComplete = true;
        }
    }

    /// <summary>
    /// Polls once per frame until an enemy with a non-trigger collider exists. It then takes that
    /// enemy's bearing from the avatar and passes it as the angle argument of the objectives3
    /// dialogue.
    /// </summary>
    public virtual IEnumerator waitForEnemy ( )
    {
        bool success = false;
        float closestAngle = 0;
        while ( !success )
        {
            yield return null;
            GameObject[] enemyArray = GameObject.FindGameObjectsWithTag( "enemy" );
                
            foreach ( GameObject enemy in enemyArray )
            {
                if ( enemy.collider.isTrigger == false )
                {
                    // Atan2(dx, dz) gives the bearing from +z toward +x in radians, and 57.29578
                    // converts it to degrees. An enemy straight along +x gives 90, and one along
                    // -x gives -90, which becomes 270.
                    closestAngle = Mathf.Atan2  ( enemy.transform.position.x - avatarPosition.position.x, enemy.transform.position.z   - avatarPosition.position.z ) * 57.29578f;
                    if ( closestAngle < 0 ) closestAngle += 360;
                    success = true;
                    break;
                }                    
            }
        }  
        avatarScript.DialogueEx ( "[Use the flamethrower against large enemies]", closestAngle, gameObject, "objectives3" );
    }

    public virtual void OnGUI ( )
    {
        GUI.skin = tutorialSkin;                 
        
        // Objectives are laid out in a box covering the middle 80% of the screen width and 50% of
        // its height.
        GUI.BeginGroup ( new Rect ( Screen.width * 0.1f, ( Screen.height * 0.25f ), Screen.width * 0.8f, ( Screen.height * 0.5f ) ) );

        Color highlightPrimary = new Color( 1.0f, 0.7f, 0.3f, 1.0f );
        Color highlightPrimaryNoFade = new Color( 1.0f, 0.7f, 0.3f, 0.0f );
        Color highlightSecondary = new Color( 0.7f, 0.3f, 0.1f, 1.0f );
        Color highlightSecondaryNoFade = new Color( 0.7f, 0.3f, 0.1f, 0.0f );

        for ( int i = 0; i < ObjectiveText.Count; i++) 
        {
			if ( ObjectiveState [i] < 2 ) 
            {
                // The fade counts down from 1, so lerping from opaque to clear with it as t fades
                // the text in.
                if ( ObjectiveState [i] == 0 ) 
                    GUI.color = Color.Lerp ( highlightPrimary, highlightPrimaryNoFade, ObjectiveFade [i] );
                else 
                    GUI.color = highlightPrimary;
				GUILayout.Label ( new GUIContent ( ObjectiveText [i], objectiveUnticked ) );
            }
            else 
            {                
                // Ticking objectives flash from white into the secondary colour. Fading-out
                // objectives lerp from opaque toward clear as the fade drops.
                if ( ObjectiveState [i] == 2 ) 
                {
                    GUI.color = Color.Lerp ( highlightSecondary, Color.white, ObjectiveFade [i] );
                }
                else if ( ObjectiveState [i] == 4 )
                    GUI.color = Color.Lerp ( highlightSecondaryNoFade, highlightSecondary, ObjectiveFade [i] );
                else
                    GUI.color = highlightSecondary;

				GUILayout.Label ( new GUIContent ( ObjectiveText [i], objectiveTicked ) );
			}
		}

        GUI.EndGroup ( );
    }

    /// <summary>
    /// Called with the key from a finished dialogue. Objectives are added before tutorialState is
    /// set, so Update never indexes an empty list. The tutorialOver key is accepted and does
    /// nothing.
    /// </summary>
    public virtual void DialogueResult ( string result )
    {
        switch ( result )
        {
            case "objectives1":
                AddObjective ( "Move with WASD, ARROW KEYS or LEFT THUMBSTICK" );
                AddObjective ( "Aim and fire using the MOUSE or RIGHT THUMBSTICK and RIGHT TRIGGER" );                
                tutorialState = 1;
            break;
            
            case "objectives2":
                AddObjective ( "Collect WEAPON ENERGY to power up the primary weapon" );
                tutorialState = 2;                
            break;

            case "objectives3":
                hudScript.setTutorialState ( 1 );
                AddObjective ( "Switch weapons with SPACEBAR or LEFT TRIGGER" );
                AddObjective ( "Use the secondary weapon on the enemy" );
                tutorialState = 3;
            break;

            case "objectives4":
                spawnManager.setSpawnEnabled ( true );
                AddObjective ( "Collect BATTERY ENERGY to recharge BATTERY" );
                tutorialState = 4;
            break;

            case "objectives5":
                spawnManager.setSpawnEnabled ( true );
                AddObjective ( "Destroy all remaining enemies" );
                tutorialState = 5;
            break;
            
            case "tutorialOver":                
            break;
        }
    }
}

/// <summary>
/// Pairs a dialogue object with the dialogueAdvanceType value stored alongside it.
/// </summary>
[System.Serializable]
public class TutorialDialogue
{
    public GameObject m_dialogue;
    public dialogueAdvanceType m_advanceInput;
}
