using UnityEngine;
using System;
using System.IO;

[System.Serializable]
public class statsBehaviour : MonoBehaviour {
	/// <summary>
	/// Each entry is a levelLogType for one session, and its stats list holds one levelStatsType
	/// per logged row.
	/// </summary>
	private UnityScript.Lang.Array levelLog = new UnityScript.Lang.Array(); //this contains all the data for the specific level
	
	//these refer to all elements that are used to draw the output of the graph
	public LineRenderer[] statLine; //0 = counter, 1 = points, 2 = enemies, 3 = score
	public ParticleEmitter verticalLine;
	public TextMesh clearTimeText;
	public TextMesh scoreText;
	public TextMesh dateText;
	public TextMesh titleText;
	public Renderer[] iconPrimary;
	public Renderer[] iconSecondary;
	
	//these refer to the dropbox elements
	private int fileIndex = 0; //index of the files variable
	private int graphIndex = 0; //index of the levelLog variable
	private string[] files;
	private string[] graphs;
	private bool showFileDropdown = false;
	private bool showSessionDropdown = false;
	private Vector2 scrollViewVector = Vector2.zero;
	private int lastSelection = 0;
	
	public void OnGUI () {
		if (files.Length == 0)
			return;
		// lastSelection records the index shown when a dropdown opens, so the grid below reacts
		// only when a different row is picked.
		if (GUI.Button(new Rect(100, 50, 180, 25), files[fileIndex])) {
			showFileDropdown = !showFileDropdown;
			showSessionDropdown = false;
			lastSelection = fileIndex;
		}
		if (graphs.Length > 0 && GUI.Button(new Rect(300, 50, 180, 25), graphs[graphIndex])) {
			showSessionDropdown = !showSessionDropdown;
			showFileDropdown = false;
			lastSelection = graphIndex;
		}
		
		//draw file dropdown
		if (showFileDropdown) {
			// Rows are 25 high and the view stops at 250, so ten rows show before scrolling. Both
			// dropdowns share one scroll offset.
			scrollViewVector = GUI.BeginScrollView (new Rect(100, 80, 200, Mathf.Clamp(25*files.Length, 0, 250)), scrollViewVector, new Rect(0, 0, 180, 25*files.Length), false, false);
			
			fileIndex = GUI.SelectionGrid(new Rect(0, 0, 180, 25*files.Length), fileIndex, files, 1);
			// Picking the row that is already selected leaves the list open and reloads nothing.
			if (fileIndex != lastSelection) {
				showFileDropdown = false;
				readFile(files[fileIndex]);
			}
			
			GUI.EndScrollView();
		}
		
		//draw session dropdown
		if (showSessionDropdown) {
			scrollViewVector = GUI.BeginScrollView (new Rect(300, 80, 200, Mathf.Clamp(25*graphs.Length, 0, 250)), scrollViewVector, new Rect(0, 0, 180, 25*graphs.Length), false, false);
			
			graphIndex = GUI.SelectionGrid(new Rect(0, 0, 180, 25*graphs.Length), graphIndex, graphs, 1);
			if (graphIndex != lastSelection) {
				showSessionDropdown = false;
				drawGraph(graphIndex);
			}
			
			GUI.EndScrollView();
		}
	}
	
	public void Update() {
		//next level (keyboard)
		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			graphIndex++;
			// Both arrow directions wrap around the sessions of the current file.
			if (graphIndex >= levelLog.length)
				graphIndex = 0;
			drawGraph(graphIndex);
		}
		else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			graphIndex--;
			if (graphIndex < 0)
				graphIndex = levelLog.length-1;
			drawGraph(graphIndex);
		}
		
		// The length check keeps the wrap from producing an index into an empty array.
		if (files.Length > 0 && Input.GetKeyDown(KeyCode.DownArrow)) {
			fileIndex++;
			if (fileIndex >= files.Length)
				fileIndex = 0;
			readFile(files[fileIndex]);
		}
		else if (files.Length > 0 && Input.GetKeyDown(KeyCode.UpArrow)) {
			fileIndex--;
			if (fileIndex < 0)
				fileIndex = files.Length-1;
			readFile(files[fileIndex]);
		}
	}
	
	public void Start() {
		//load in a list of .txt files in the root directory
		files = Directory.GetFiles(".", "*.txt");
		//just get rid of the leading part of each file's directory
		for (int i = 0; i < files.Length; i++)
			files[i] = Path.GetFileName(files[i]);
		
		//read the first file to get a graph
		if (files.Length > 0)
			readFile(files[fileIndex]);
	}
	
	public void readFile(string filename) {
		levelLog.Clear();
		
		StreamReader stream = new StreamReader(filename);
		string line = null;
		string[] elements = null;
		bool reading = false;
		
		while (!stream.EndOfStream) {
			line = stream.ReadLine();
			
			if (!reading) {
				//first element of the LEVEL START log is the date when the level was started
				if (line.StartsWith("LEVEL START")) {
					reading = true;
					
					//make a new element in the levelLog array
					levelLog.Add(new levelLogType());
					
					//split the line into array elements based on a tab
					elements = line.Split('\t');
					
					//abort if the array doesn't have enough elements
					if (elements.Length < 4) {
						// A header with fewer than four columns drops its new entry and ends
						// reading for the whole file. Earlier sessions are kept.
						reading = false;
						levelLog.Pop();
						break;
					}
					
					levelLogType currentLog = (levelLogType)levelLog[levelLog.length-1];
					
					//assign the date to this data
					currentLog.dateStamp = elements[1];
					
					//collect how many primary/secondary weapons there are by dividing the length of elements by 2 and subtracting one (to discount the first element)
					int weaponCount = elements.Length/2 - 1;
					
					//with the weaponCount, make a new integer array in primary/secondaryWeapon with a length of weaponCount
					currentLog.primaryWeapon = new int[weaponCount];
					currentLog.secondaryWeapon = new int[weaponCount];
					
					//take elements off the array, alternating between primary/secondary weapons, and assigning them to the two arrays
					for (int i = 0; i < weaponCount; i++) {
						currentLog.primaryWeapon[i] = int.Parse(elements[(i+1)*2]);
						currentLog.secondaryWeapon[i] = int.Parse(elements[(i+1)*2 + 1]);
					}
					
					//the next time we fetch a line, we'll be reading stats about how the player fared
					line = stream.ReadLine();
				}
			}
			else {
				//if we reach an empty line, or a success/fail header, stop reading
				if (line == String.Empty || line.StartsWith("CLEAR TIME") || line.StartsWith("TIME OUT")) {
					// A session closed by an empty line is always dropped. One closed by CLEAR
					// TIME or TIME OUT is kept only if it has stats. One still open at end of file
					// is kept.
					reading = false;
					//remove end string, or a session that ended before any stats
					if (line == String.Empty || ((levelLogType)levelLog[levelLog.length-1]).stats.length == 0)
						levelLog.Pop();
				}
				else {
					//split the line into elements
					elements = line.Split('\t');
					
					//abort if we don't have enough elements in this array
					if (elements.Length < 6) {
						reading = false;
						levelLog.Pop();
						break;
					}
					
					levelLogType currentLog = (levelLogType)levelLog[levelLog.length-1];
				
					//make a new element in the stats array of the level's log
					currentLog.stats.Add(new levelStatsType());
					
					levelStatsType currentStats = (levelStatsType)currentLog.stats[currentLog.stats.length-1];
					
					//assign the values of each element to the variables
					currentStats.gameTime = float.Parse(elements[0]);
					currentStats.counter = float.Parse(elements[1]);
					currentStats.pointsDispensed = int.Parse(elements[2]);
					currentStats.enemiesDestroyed = int.Parse(elements[3]);
					currentStats.wave = int.Parse(elements[4]);
					currentStats.score = int.Parse(elements[5]);
				}
			}
		}
		
		//close filestream
		stream.Close();
		
		//rename titleText to the name of the file
		titleText.text = Path.GetFileNameWithoutExtension(filename);
		
		//make a graphs array that has each session's dateStamp
		graphs = new string[levelLog.length];
		for (int j = 0; j < levelLog.length; j++) {
			graphs[j] = ((levelLogType)levelLog[j]).dateStamp;
		}
		
		//draw the first graph
		graphIndex = 0;
		drawGraph(graphIndex);
	}
	
	public void drawGraph(int index) {
		//abort if the index is out of range
		if (index < 0 || index > levelLog.length-1)
			return;
		
		levelLogType log = (levelLogType)levelLog[index];
			
		//make the texture less blurry
		statLine[0].sharedMaterial.mainTexture.mipMapBias = -0.8f;
			
		//clear particles
		verticalLine.ClearParticles();
		
		//put the session date in the text mesh
		dateText.text = log.dateStamp;
		weaponList weaponListScript = (weaponList)GameObject.Find("GameManager(Clone)").GetComponent("weaponList");
		// Only the first weapon of each list gets an icon. A GameManager(Clone) object must exist
		// in the scene.
		iconPrimary[0].material.SetTexture("_MainTex", weaponListScript.getWeapon(0, log.primaryWeapon[0]).GetComponent<gun_behaviour>().weaponIcon);
		iconSecondary[0].material.SetTexture("_MainTex", weaponListScript.getWeapon(1, log.secondaryWeapon[0]).GetComponent<gun_behaviour>().weaponIcon);
		
		//if there is no points dispensed or there are no enemies destroyed, disable the respective graphs
		
		//set vertex count to the number of stats
		for (int j = 0; j < statLine.Length; j++)
			statLine[j].SetVertexCount(log.stats.length);
		
		//to make better use of the graph space, calculate three multipliers
		float horizontalPixelsPerUnit = 100.0f/60;
		
		int wave = 0;
		
		// The last sample sets the scale, so its value plots at 100. For example, 40 enemies gives
		// 2.5 per enemy.
		levelStatsType lastStats = (levelStatsType)log.stats[log.stats.length-1];
		
		//points
		float pointsMax = lastStats.pointsDispensed;
		// A zero value hides the line instead of dividing by zero.
		if (pointsMax != 0) {
			statLine[1].gameObject.SetActive(true);
			pointsMax = 100.0f/pointsMax;
		}
		else {
			statLine[1].gameObject.SetActive(false);
		}
		
		//enemies
		float enemiesMax = lastStats.enemiesDestroyed;
		if (enemiesMax != 0) {
			statLine[2].gameObject.SetActive(true);
			enemiesMax = 100.0f/enemiesMax;
		}
		else {
			statLine[2].gameObject.SetActive(false);
		}
		
		//score (highest final score over all sessions)
		float scoreMax = 0;
		foreach (levelLogType session in levelLog) {
			levelStatsType sessionLastStats = (levelStatsType)session.stats[session.stats.length-1];
			if (sessionLastStats.score > scoreMax) {
				scoreMax = sessionLastStats.score;
			}
		}
		
		if (scoreMax != 0) {
			statLine[3].gameObject.SetActive(true);
			scoreText.gameObject.SetActive(true);
			scoreMax = 100.0f/scoreMax;
		}
		else {
			statLine[3].gameObject.SetActive(false);
			scoreText.gameObject.SetActive(false);
		}
		
		//mass populate the vertex count with the values
		for (int i = 0; i < log.stats.length; i++) {
			levelStatsType stat = (levelStatsType)log.stats[i];
			
			//counter
			statLine[0].SetPosition(i, new Vector3(stat.gameTime, stat.counter * horizontalPixelsPerUnit, 0));
			
			//points
			if (statLine[1].gameObject.activeInHierarchy)
				statLine[1].SetPosition(i, new Vector3(stat.gameTime, stat.pointsDispensed * pointsMax, 0));
			
			//enemies
			if (statLine[2].gameObject.activeInHierarchy)
				statLine[2].SetPosition(i, new Vector3(stat.gameTime, stat.enemiesDestroyed * enemiesMax, 0)); 
			
			//score
			if (statLine[3].gameObject.activeInHierarchy)
				statLine[3].SetPosition(i, new Vector3(stat.gameTime, stat.score * scoreMax, 0));
			
			//vertical lines show wave changes
			if (stat.wave > wave) {
				wave = stat.wave;
				verticalLine.Emit(new Vector3(stat.gameTime, 0, 0), -Vector3.up, 1, 1, new Color(0.5f, 0.5f, 0, 0.25f));
			}
			if (i == log.stats.length-1) {
				//vertical lines show clear time
				verticalLine.Emit(new Vector3(stat.gameTime, 0, 0), -Vector3.up, 1, 1, new Color(1, 0, 0, 1));
			}
			
			//text showing number
			if (i == log.stats.length-1) {
				Vector3 clearTimePosition = clearTimeText.gameObject.transform.position;
				clearTimePosition.x = stat.gameTime;
				clearTimeText.gameObject.transform.position = clearTimePosition;
				// Shown as m:ss. For example, 125.7 seconds gives "2:05".
				clearTimeText.text = Mathf.FloorToInt(stat.gameTime/60) + ":" + ((int)(stat.gameTime%60)).ToString("d2");
				
				if (statLine[3].gameObject.activeInHierarchy) {
					Vector3 scorePosition = scoreText.gameObject.transform.position;
					scorePosition.x = stat.gameTime;
					scorePosition.y = (stat.score * scoreMax);
					scoreText.gameObject.transform.position = scorePosition;
					// "n0" adds group separators and no decimals, using the current culture.
					scoreText.text = stat.score.ToString("n0");
				}
			}
		}
	}
}
