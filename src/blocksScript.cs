/*
 * Drives a grid of block objects through a series of layout patterns, one texture per pattern,
 * where the pixel at each index decides the state of the block at that same index. Start sorts the
 * child blocks into row-major order and registers their blockScript components, then launches
 * advanceState. advanceState waits for the busy flag and pattern counter before loading pixels and
 * running changeBlocks. changeBlocks starts every block's change, delayed by distance from the
 * nearest tracked position, but holds back a short walkway from each player toward ground until
 * nobody stands on it. It then bumps m_pattern, clears the busy flag and, after the longest delay,
 * merges the block meshes into four proxies with buildMesh.
 */
using UnityEngine;
using System;
using System.Collections;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Uses the component's AudioSource through the audio property, and expects objects tagged
/// "pathmanager" and "spawnmanager" to exist while changeBlocks runs.
/// </summary>
[Serializable]
public class blocksScript : MonoBehaviour {
	/// <summary>
	/// Children of m_blockPieces after sortBlocks, so an index is row * m_width + column and lines
	/// up with m_colourSample and m_blockScripts.
	/// </summary>
	private GameObject[] m_blockList;
	/// <summary>
	/// blockScript of each entry of m_blockList at the same index.
	/// </summary>
	private blockScript[] m_blockScripts;
	/// <summary>
	/// Pixels of the current pattern texture, one per block index; b==255, r==255 and g==255 pick
	/// the target state in that priority, and g==255 with r==200 marks a path node.
	/// </summary>
	private Color32[] m_colourSample;
	/// <summary>
	/// One slot per "player"-tagged object found at Start plus one extra last slot, which
	/// changeBlocks fills with the "time"-tagged object if one exists; empty slots stay null and
	/// are skipped.
	/// </summary>
	private Transform[] m_playerPositions;
	/// <summary>
	/// Number of blocks; the range bound in checkForGround and checkBlock.
	/// </summary>
	private int m_blockCount;
	/// <summary>
	/// False while changeBlocks is running; advanceState will not start a new pattern until it is
	/// true again.
	/// </summary>
	private bool m_blockChangeComplete = true;
	/// <summary>
	/// Pattern that advanceState may start next; changeBlocks adds one when its hold queues are
	/// empty.
	/// </summary>
	private int m_pattern=0;
	
	/// <summary>
	/// Row stride for all neighbour index arithmetic; a step of ±1 moves along a row and ±m_width
	/// moves to the next or previous row.
	/// </summary>
	public int m_width = 0;
	/// <summary>
	/// Number of rows; only checkForEdge reads it, to find the top row.
	/// </summary>
	public int m_height = 0;
	public Transform m_blockPieces;
	/// <summary>
	/// One texture per pattern, indexed by the pattern number; each needs at least as many pixels
	/// as there are blocks.
	/// </summary>
	public Texture2D[] m_textureMap;
	/// <summary>
	/// Proxy objects with MeshFilters; buildMesh writes into entries 0 to 3.
	/// </summary>
	public Transform[] m_blockProxies;

	/// <summary>
	/// Coroutine run by Unity at startup: gathers tracked positions, orders and registers the
	/// blocks, gives each proxy its own empty mesh, then starts pattern 0 after 1.75 seconds.
	/// </summary>
	public virtual IEnumerator Start(){
		// The +1 leaves the last slot free for the "time" object added later in changeBlocks.
		m_playerPositions=new Transform[GameObject.FindGameObjectsWithTag("player").Length+1];
		int m_playerCount=0;
		foreach(GameObject player in GameObject.FindGameObjectsWithTag("player")){
			m_playerPositions[m_playerCount]=player.transform;
			m_playerCount++;
		}

		// Must run before the component lookup so m_blockScripts gets the same row-major order as
		// m_blockList.
		sortBlocks();
		m_blockCount=m_blockList.Length;
		m_blockScripts=new blockScript[m_blockList.Length];
		for (int i = 0; i< m_blockList.Length; i++){
			m_blockScripts[i]=(blockScript)m_blockList[i].GetComponent(typeof(blockScript));
			// Each block gets a reference back to this manager.
			m_blockScripts[i].Register(this);
		}
		foreach(Transform m_proxy in m_blockProxies){
			MeshFilter mf=(MeshFilter)m_proxy.GetComponent(typeof(MeshFilter));
			// Gives the proxy a mesh of its own, which changeBlocks clears and buildMesh fills.
			mf.mesh=new Mesh();
		}
		// advanceState(0) starts at once here because m_pattern begins at 0 and the busy flag
		// begins true.
		yield return new WaitForSeconds(1.75f);
		StartCoroutine(advanceState(0));
		yield break;
	}

	/// <summary>
	/// Loads the texture chosen by the pattern number, so _texture must hold a boxed int.
	/// GetPixels32 orders pixels row by row from the bottom-left, matching the block order
	/// sortBlocks produces.
	/// </summary>
	public virtual void setPattern(object _texture){
		m_colourSample=m_textureMap[((int)(_texture))].GetPixels32();
	}

	/// <summary>
	/// True when at least one of the four orthogonal neighbours of _block (index -1, +1, +m_width,
	/// -m_width) is green (g==255) in the new pattern; the block itself is not tested. Out-of-range
	/// _block returns false.
	/// </summary>
	public virtual bool checkForGround(int _block){
		int blockBack=_block-1;
		int blockFront=_block+1;
		int blockUp=_block+m_width;
		int blockDown=_block-m_width;
		// Guards against candidates from changeBlocks that fall off the grid, such as a negative
		// index below the bottom row.
		if (_block>-1 && _block<m_blockCount){
			if (blockBack>-1){
				// The matching z check rejects a neighbour that wraps onto another row; with
				// m_width 15, block 15 (row 1, column 0) and index 14 (row 0, last column) have
				// different z.
				if (m_blockList[_block].transform.position.z==m_blockList[blockBack].transform.position.z && m_colourSample[blockBack].g==255){
					return true;
				}
			}
			if (blockFront<m_blockCount){
				if (m_blockList[_block].transform.position.z==m_blockList[blockFront].transform.position.z && m_colourSample[blockFront].g==255){
					return true;
				}
			}
			if (blockDown>-1){
				// For vertical neighbours the matching x keeps the pair in the same column.
				if (m_blockList[_block].transform.position.x==m_blockList[blockDown].transform.position.x && m_colourSample[blockDown].g==255){
					return true;
				}
			}
			if (blockUp<m_blockCount){
				if (m_blockList[_block].transform.position.x==m_blockList[blockUp].transform.position.x && m_colourSample[blockUp].g==255){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when both indices are on the grid, _block1 is either currently "Ground" or green in the
	/// new pattern, and the two blocks share an x or z coordinate, meaning they line up in a row or
	/// column. changeBlocks chains these calls to link a walkway back to the player's block.
	/// </summary>
	public virtual bool checkBlock(int _block1, int _block2){
		return (_block1>-1 && _block2>-1 && _block1 < m_blockCount && _block2 < m_blockCount && 
		       (m_blockScripts[_block1].getState()=="Ground" || m_colourSample[_block1].g==255 ) && 
		       (m_blockList[_block1].transform.position.x==m_blockList[_block2].transform.position.x || m_blockList[_block1].transform.position.z==m_blockList[_block2].transform.position.z) );
	}

	/// <summary>
	/// True when any of the eight surrounding blocks has both g and r at 0 in the new pattern,
	/// meaning it is neither ground nor high. The array goes left, up-left, up, up-right, right,
	/// down-right, down, down-left; neighbours that would wrap or leave the grid are set to -1 and
	/// skipped.
	/// </summary>
	public virtual bool checkForEdge(int _block){
		int[] searchArray = new int[]{_block-1,_block+m_width-1,_block+m_width,_block+m_width+1,_block+1,_block-m_width+1,_block-m_width,_block-m_width-1};
		// Column 0 has no left-side neighbours (slots 0, 1, 7); the last column has no right-side
		// ones (3, 4, 5).
		if (_block%m_width==0){
			searchArray[0]=-1;
			searchArray[1]=-1;
			searchArray[7]=-1;
		}else if (_block%m_width==m_width-1){
			searchArray[3]=-1;
			searchArray[4]=-1;
			searchArray[5]=-1;
		}
		// The bottom row loses the downward slots (5, 6, 7) and the top row the upward ones (1, 2,
		// 3).
		if (_block<m_width){
			searchArray[5]=-1;
			searchArray[6]=-1;
			searchArray[7]=-1;
		}else if (_block>=m_width*(m_height-1)){
			searchArray[1]=-1;
			searchArray[2]=-1;
			searchArray[3]=-1;
		}
		foreach(int block in searchArray){
			if (block!=-1){
				if (m_colourSample[block].g==0 && m_colourSample[block].r==0){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Merges each block's mesh into four proxy meshes grouped by index modulo 15, so the scene
	/// draws four combined meshes instead of one per block.
	/// </summary>
	public virtual void buildMesh(){
		// The table sizes fit a 15-wide grid of 11 rows: residues 0–3, 4–7 and 8–11 give 11 × 4 =
		// 44 entries each, and 12–14 give 11 × 3 = 33.
		CombineInstance[] m_table1 = new CombineInstance[44];
		int count1 = 0;
		CombineInstance[] m_table2 = new CombineInstance[44];
		int count2 = 0;
		CombineInstance[] m_table3 = new CombineInstance[44];
		int count3 = 0;
		CombineInstance[] m_table4 = new CombineInstance[33];
		int count4=0;
		for (int i = 0; i<m_blockScripts.Length ; i++) {
			Transform m_transformObj=m_blockScripts[i].getMesh();
			// Example: index 37 has 37 % 15 = 7, so it goes to m_table2 and proxy 1.
			if (i%15 < 4) {
				m_table1[count1].mesh = ((MeshFilter)m_transformObj.GetComponent (typeof(MeshFilter))).sharedMesh;
				m_table1[count1].transform = m_transformObj.localToWorldMatrix;
				count1++;
			}else if (i%15 < 8) {
				m_table2[count2].mesh = ((MeshFilter)m_transformObj.GetComponent (typeof(MeshFilter))).sharedMesh;
				m_table2[count2].transform = m_transformObj.localToWorldMatrix;
				count2++;
			}else if (i%15 < 12) {
				m_table3[count3].mesh= ((MeshFilter)m_transformObj.GetComponent (typeof(MeshFilter))).sharedMesh;
				m_table3[count3].transform = m_transformObj.localToWorldMatrix;
				count3++;
			}else if (i%15 < 15) {
				m_table4[count4].mesh = ((MeshFilter)m_transformObj.GetComponent (typeof(MeshFilter))).sharedMesh;
				m_table4[count4].transform = m_transformObj.localToWorldMatrix;
				count4++;
			}
		}
		((MeshFilter)m_blockProxies[0].GetComponent(typeof(MeshFilter))).mesh.CombineMeshes(m_table1);
		((MeshFilter)m_blockProxies[1].GetComponent(typeof(MeshFilter))).mesh.CombineMeshes(m_table2);
		((MeshFilter)m_blockProxies[2].GetComponent(typeof(MeshFilter))).mesh.CombineMeshes(m_table3);
		((MeshFilter)m_blockProxies[3].GetComponent(typeof(MeshFilter))).mesh.CombineMeshes(m_table4);
		// Runs after all four combines so every proxy is optimised once it holds its final
		// geometry.
		foreach(Transform proxy in m_blockProxies){
			((MeshFilter)proxy.GetComponent(typeof(MeshFilter))).mesh.Optimize();
		}
	}

	/// <summary>
	/// Coroutine that turns the grid into the pattern already loaded by setPattern. It restores
	/// per-block meshes, records a walkway per tracked position, starts delayed changes for every
	/// other block, then empties the walkways one head per frame until all are done. _pattern is
	/// not read; m_pattern decides the pattern.
	/// </summary>
	public virtual IEnumerator changeBlocks(int _pattern){
		audio.loop = true;
		audio.Play();
		// The "time" object takes the spare last slot, so it is held and measured like a player.
		if (GameObject.FindWithTag("time")!=null){
			m_playerPositions[m_playerPositions.Length-1]=GameObject.FindWithTag("time").transform;
		}
		// Clearing this flag makes advanceState wait until this run finishes.
		m_blockChangeComplete=false;
		bool m_repeatCheck=false;
		bool m_repeatCheckItem=false;
		bool m_changeItemState=true;
		// Per-position walkways: P0 holds the position being processed. As each later one starts,
		// the previous result moves from P0 into P2, P3, P4 and then P1, so after the loop P0
		// holds the last processed one.
		Array m_changedBlocksP1=new Array();
		Array m_changedBlocksP2=new Array();
		Array m_changedBlocksP3=new Array();
		Array m_changedBlocksP4=new Array();
		Array m_changedBlocksP0=new Array();
		Array m_multiBlocks=new Array();
		// Local that shadows the field of the same name; here it counts blocks and later holds a
		// player's block index.
		int m_blockCount=0;
		int m_playerCount=0;
		int m_blockIndex=0;
		// 1000 starts the nearest-distance search and stays the result when no tracked position is
		// non-null.
		float m_minDistance=1000;
		float m_distance=0;
		int currentBlock = 0;
		float m_startTime=Time.time;
		float m_timeDelay=0;
		// Empties the combined proxy meshes; buildMesh fills them again at the end.
		foreach(Transform proxy in m_blockProxies){
			(((MeshFilter)proxy.GetComponent(typeof(MeshFilter))).mesh).Clear();
		}
		// Switches every block back to its own mesh and lists every index for the main pass.
		// Path-node flags are set from the new pattern before the path manager refreshes.
		foreach (GameObject block in m_blockList) {
			m_blockScripts[m_blockCount].showMesh();
			m_multiBlocks.Add(m_blockCount);
			// A green pixel with red exactly 200 marks a path node.
			if (m_colourSample[m_blockCount].g==255 && m_colourSample[m_blockCount].r==200){
				m_blockScripts[m_blockCount].changePathNode(true);
			}else{
				m_blockScripts[m_blockCount].changePathNode(false);
			}
			m_blockCount++;
		}
		((pathBehaviour)((GameObject.FindWithTag("pathmanager").GetComponent(typeof(pathBehaviour))))).RefreshPaths();
		// Builds one walkway for each non-null tracked position; null slots neither count nor
		// rotate the lists.
		foreach (Transform player in m_playerPositions){
			if (player!=null){
				// Counts 1 to 4 move the previous position's walkway out of P0 before P0 is
				// cleared for this one.
				if (m_playerCount==1){
					m_changedBlocksP2=new Array(m_changedBlocksP0);
				}else if (m_playerCount==2){
					m_changedBlocksP3=new Array(m_changedBlocksP0);
				}else if (m_playerCount==3){
					m_changedBlocksP4=new Array(m_changedBlocksP0);
				}else if (m_playerCount==4){
					m_changedBlocksP1=new Array(m_changedBlocksP0);
				}
				m_playerCount++;
				m_changedBlocksP0.Clear();
				// getBlock clamps to the grid, so a position off the board still maps to an edge
				// block.
				m_blockCount=getBlock(player.position);
				// Candidates in search order: self; left, right, up, down; two steps in those
				// directions; the four diagonals; then three steps left, right, up, down. With
				// m_width 15 and a player on 37 they are 37, 36, 38, 52, 22, 35, 39, 67, 7, 21,
				// 23, 53, 51, 34, 40, 82, -8.
				int[] searchArray = new int[]{m_blockCount,
					m_blockCount-1,
					m_blockCount+1,
					m_blockCount+m_width,
					m_blockCount-m_width,
					m_blockCount-2,
					m_blockCount+2,
					m_blockCount+m_width*2,
					m_blockCount-m_width*2,
					m_blockCount-(m_width+1),
					m_blockCount-(m_width-1),
					m_blockCount+(m_width+1),
					m_blockCount+(m_width-1),
					m_blockCount-3,m_blockCount+3,
					m_blockCount+m_width*3,
					m_blockCount-m_width*3
				};
				// m_repeatCheck becomes true at the first accepted candidate, which stops the
				// scan, so a walkway holds one route at most.
				m_repeatCheck=false;
				m_blockIndex=0;
				foreach(int block in searchArray){
					if (m_repeatCheck==false){
						// A candidate is only considered when it touches green; the case then
						// checks that a line of ground-or-green blocks connects it back to the
						// player's block.
						if (checkForGround(block)==true){
							switch(m_blockIndex){
							// The player's own block touches green, so the walkway is just that
							// block.
							case 0:
								m_changedBlocksP0.Add(searchArray[0]);
								m_repeatCheck=true;
								break;
							case 1:
								if (checkBlock(searchArray[1],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[1]);
									m_repeatCheck=true;
								}
								break;
							case 2:
								if (checkBlock(searchArray[2],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[2]);
									m_repeatCheck=true;
								}
								break;
							case 3:
								if (checkBlock(searchArray[3],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[3]);
									m_repeatCheck=true;
								}
								break;
							case 4:
								if (checkBlock(searchArray[4],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[4]);
									m_repeatCheck=true;
								}
								break;
							// Two-step candidates need both links, player block to neighbour and
							// neighbour to candidate; the walkway is stored from the player
							// outward.
							case 5:
								if (checkBlock(searchArray[5],searchArray[1])==true && checkBlock(searchArray[1],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[1]);
									m_changedBlocksP0.Add(searchArray[5]);
									m_repeatCheck=true;
								}
								break;
							case 6:
								if (checkBlock(searchArray[6],searchArray[2])==true && checkBlock(searchArray[2],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[2]);
									m_changedBlocksP0.Add(searchArray[6]);
									m_repeatCheck=true;
								}
								break;
							case 7:
								if (checkBlock(searchArray[7],searchArray[3])==true && checkBlock(searchArray[3],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[3]);
									m_changedBlocksP0.Add(searchArray[7]);
									m_repeatCheck=true;
								}
								break;
							case 8:
								if (checkBlock(searchArray[8],searchArray[4])==true && checkBlock(searchArray[4],searchArray[0])==true){
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[4]);
									m_changedBlocksP0.Add(searchArray[8]);
									m_repeatCheck=true;
								}
								break;
							// Diagonals try two routes through an orthogonal neighbour, first
							// through the left or right block (up for case 12), then through the
							// other axis. The second route is tried only when the first
							// candidate-to-neighbour link fails.
							case 9:
								if (checkBlock(searchArray[9],searchArray[1])==true){
									if(checkBlock(searchArray[1],searchArray[0])==true){
										
										m_changedBlocksP0.Add(searchArray[0]);
										m_changedBlocksP0.Add(searchArray[1]);
										m_changedBlocksP0.Add(searchArray[9]);
										
										m_repeatCheck=true;
									}
								}else if (checkBlock(searchArray[9],searchArray[4])==true && checkBlock(searchArray[4],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[4]);
									m_changedBlocksP0.Add(searchArray[9]);
									
									m_repeatCheck=true;
								}
								break;
							case 10:
								if (checkBlock(searchArray[10],searchArray[2])==true){
									
									if(checkBlock(searchArray[2],searchArray[0])==true){
										
										m_changedBlocksP0.Add(searchArray[0]);
										m_changedBlocksP0.Add(searchArray[2]);
										m_changedBlocksP0.Add(searchArray[10]);
										
										m_repeatCheck=true;
									}
								}else if (checkBlock(searchArray[10],searchArray[4])==true && checkBlock(searchArray[4],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[4]);
									m_changedBlocksP0.Add(searchArray[10]);
									
									m_repeatCheck=true;
								}
								break;
							case 11:
								if (checkBlock(searchArray[11],searchArray[2])==true){
									
									if(checkBlock(searchArray[2],searchArray[0])==true){
										
										m_changedBlocksP0.Add(searchArray[0]);
										m_changedBlocksP0.Add(searchArray[2]);
										m_changedBlocksP0.Add(searchArray[11]);
										
										m_repeatCheck=true;
									}
								}else if (checkBlock(searchArray[11],searchArray[3])==true && checkBlock(searchArray[3],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[3]);
									m_changedBlocksP0.Add(searchArray[11]);
									
									m_repeatCheck=true;
								}
								break;
							case 12:
								if (checkBlock(searchArray[12],searchArray[3])==true){
									
									if(checkBlock(searchArray[3],searchArray[0])==true){
										
										m_changedBlocksP0.Add(searchArray[0]);
										m_changedBlocksP0.Add(searchArray[3]);
										m_changedBlocksP0.Add(searchArray[12]);
										
										m_repeatCheck=true;
									}
								}else if (checkBlock(searchArray[12],searchArray[1])==true && checkBlock(searchArray[1],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[1]);
									m_changedBlocksP0.Add(searchArray[12]);
									
									m_repeatCheck=true;
								}
								break;
							// Three-step candidates need all three links, giving a four-entry
							// walkway.
							case 13:
								if (checkBlock(searchArray[13],searchArray[5])==true && checkBlock(searchArray[5],searchArray[1])==true && checkBlock(searchArray[1],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[1]);
									m_changedBlocksP0.Add(searchArray[5]);
									m_changedBlocksP0.Add(searchArray[13]);
									
									m_repeatCheck=true;
								}
								break;
							case 14:
								if (checkBlock(searchArray[14],searchArray[6])==true && checkBlock(searchArray[6],searchArray[2])==true && checkBlock(searchArray[2],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[2]);
									m_changedBlocksP0.Add(searchArray[6]);
									m_changedBlocksP0.Add(searchArray[14]);
									
									m_repeatCheck=true;
								}
								break;
							case 15:
								if (checkBlock(searchArray[15],searchArray[7])==true && checkBlock(searchArray[7],searchArray[3])==true && checkBlock(searchArray[3],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[3]);
									m_changedBlocksP0.Add(searchArray[7]);
									m_changedBlocksP0.Add(searchArray[15]);
									
									m_repeatCheck=true;
								}
								break;
							case 16:
								if (checkBlock(searchArray[16],searchArray[8])==true && checkBlock(searchArray[8],searchArray[4])==true && checkBlock(searchArray[4],searchArray[0])==true){
									
									m_changedBlocksP0.Add(searchArray[0]);
									m_changedBlocksP0.Add(searchArray[4]);
									m_changedBlocksP0.Add(searchArray[8]);
									m_changedBlocksP0.Add(searchArray[16]);
									
									m_repeatCheck=true;
								}
								break;
							}
						}
						m_blockIndex++;
					}
				}
			}
		}
		// Main pass over every block; blocks in any walkway are left in place for now and only
		// have their edge re-evaluated.
		m_blockCount=0;
		foreach(object block2 in m_multiBlocks){
			m_blockIndex=0;
			foreach(object block in m_changedBlocksP0){
				if (block2.Equals(m_changedBlocksP0[m_blockIndex])){
					m_repeatCheckItem=true;
				}
				m_blockIndex++;
			}
			m_blockIndex=0;
			foreach(object block in m_changedBlocksP1){
				if (block2.Equals(m_changedBlocksP1[m_blockIndex])){
					m_repeatCheckItem=true;
				}
				m_blockIndex++;
			}
			m_blockIndex=0;
			foreach(object block in m_changedBlocksP2){
				if (block2.Equals(m_changedBlocksP2[m_blockIndex])){
					m_repeatCheckItem=true;
				}
				m_blockIndex++;
			}
			m_blockIndex=0;
			foreach(object block in m_changedBlocksP3){
				if (block2.Equals(m_changedBlocksP3[m_blockIndex])){
					m_repeatCheckItem=true;
				}
				m_blockIndex++;
			}
			m_blockIndex=0;
			foreach(object block in m_changedBlocksP4){
				if (block2.Equals(m_changedBlocksP4[m_blockIndex])){
					m_repeatCheckItem=true;
				}
				m_blockIndex++;
			}
			// Not in any walkway: the block changes after a delay set by the nearest tracked
			// position.
			if (m_repeatCheckItem==false){
				currentBlock=0;
				m_minDistance=1000;
				m_blockIndex=((int)(m_multiBlocks[m_blockCount]));
				// Takes the smallest distance from this block to any non-null tracked position.
				foreach(Transform player in m_playerPositions){
					if (player!=null){
						m_distance=(m_blockList[m_blockIndex].transform.position - player.position).magnitude;
						if (m_distance<m_minDistance){
							m_minDistance=m_distance;
						}
						currentBlock++;
					}
				}
				// 0.15 seconds per unit of distance; a block 10 units from the nearest player
				// starts after 1.5 seconds. The largest delay is kept to time the audio.
				float m_delay=m_minDistance*0.15f;
				if (m_delay>m_timeDelay){
					m_timeDelay=m_delay;
				}
				// Blue wins over red, red over green; anything else becomes "Low". High and ground
				// pick the edge variant when checkForEdge finds a neighbour that is neither.
				if (m_colourSample[m_blockIndex].b==255){
					StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Island",m_delay));
				}else if (m_colourSample[m_blockIndex].r==255){
					if (checkForEdge(m_blockIndex)){
						StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("High",m_delay));
					}else{
						StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("HighSimple",m_delay));
					}
				}else if (m_colourSample[m_blockIndex].g==255){
					if (checkForEdge(m_blockIndex)){
						StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Ground",m_delay));
					}else{
						StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Simple",m_delay));
					}
				}else{
					StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Low",m_delay));
				}
				m_changeItemState=true;
			}else{
				m_blockScripts[((int)(m_multiBlocks[m_blockCount]))].evaluateEdge(checkForEdge(((int)(m_multiBlocks[m_blockCount]))));
			}
			m_blockCount++;
			m_repeatCheckItem=false;
		}
		// Walkway entries other than the player's block: green ones take their ground state at
		// once; the rest only lose their spawners and wait in the queue below.
		foreach(object block in m_changedBlocksP0){
			// Entries equal to the first one are treated as the player's block.
			if (!block.Equals(m_changedBlocksP0[0])){
				if (m_colourSample[((int)(block))].g==255){
					if (checkForEdge(((int)(block)))){
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Ground",0));
					}else{
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Simple",0));
					}
				}else{
					m_blockScripts[((int)(block))].disableSpawners();
				}
			}else if (m_colourSample[((int)(block))].g!=255){
				m_blockScripts[((int)(block))].disableSpawners();
			}
		}
		// Same handling for the walkways in P2, P3, P4 and P1.
		foreach(object block in m_changedBlocksP2){
			if (!block.Equals(m_changedBlocksP2[0])){
				if (m_colourSample[((int)(block))].g==255){
					if (checkForEdge(((int)(block)))){
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Ground",0));
					}else{
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Simple",0));
					}
				}else{
					m_blockScripts[((int)(block))].disableSpawners();
				}
			}else if (m_colourSample[((int)(block))].g!=255){
				m_blockScripts[((int)(block))].disableSpawners();
			}
		}
		foreach(object block in m_changedBlocksP3){
			if (!block.Equals(m_changedBlocksP3[0])){
				if (m_colourSample[((int)(block))].g==255){
					if (checkForEdge(((int)(block)))){
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Ground",0));
					}else{
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Simple",0));
					}
				}else{
					m_blockScripts[((int)(block))].disableSpawners();
				}
			}else if (m_colourSample[((int)(block))].g!=255){
				m_blockScripts[((int)(block))].disableSpawners();
			}
		}
		foreach(object block in m_changedBlocksP4){
			if (!block.Equals(m_changedBlocksP4[0])){
				if (m_colourSample[((int)(block))].g==255){
					if (checkForEdge(((int)(block)))){
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Ground",0));
					}else{
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Simple",0));
					}
				}else{
					m_blockScripts[((int)(block))].disableSpawners();
				}
			}else if (m_colourSample[((int)(block))].g!=255){
				m_blockScripts[((int)(block))].disableSpawners();
			}
		}
		foreach(object block in m_changedBlocksP1){
			if (!block.Equals(m_changedBlocksP1[0])){
				if (m_colourSample[((int)(block))].g==255){
					if (checkForEdge(((int)(block)))){
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Ground",0));
					}else{
						StartCoroutine(m_blockScripts[((int)(block))].changeBlockState("Simple",0));
					}
				}else{
					m_blockScripts[((int)(block))].disableSpawners();
				}
			}else if (m_colourSample[((int)(block))].g!=255){
				m_blockScripts[((int)(block))].disableSpawners();
			}
		}
		// Each frame, each non-empty walkway looks at its head once; heads a tracked position
		// stands on stay, so a walkway is released from the player outward as they move off it.
		while((m_changedBlocksP0.length+m_changedBlocksP1.length+m_changedBlocksP2.length+m_changedBlocksP3.length+m_changedBlocksP4.length)>0){
			m_repeatCheck=true;
			// P0's head; the blocks for P2, P3, P4 and P1 below repeat these steps with the other
			// lists.
			if (m_changedBlocksP0.length>0) {
				m_blockIndex=((int)(m_changedBlocksP0[0]));
				// Any tracked position standing on the head blocks its release this frame.
				foreach(Transform player in m_playerPositions){
					if (player!=null){
						if (getBlock(player.position)== m_blockIndex) {
							m_repeatCheck=false;
						}
					}
				}
				// A single remaining green entry is dropped here without a state change, even when
				// someone stands on it.
				if (m_changedBlocksP0.length==1 && m_colourSample[m_blockIndex].g==255){
					m_changedBlocksP0.RemoveAt(0);
				}else{
					// Nobody is on the head, so it is released and removed.
					if (m_repeatCheck==true){
						m_repeatCheckItem=false;
						// A block shared with another walkway is removed here without a change;
						// the other walkway changes it when released.
						foreach (object block2 in m_changedBlocksP1){
							if ( m_repeatCheckItem==false && m_changedBlocksP0[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP2){
							if ( m_repeatCheckItem==false && m_changedBlocksP0[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP3){
							if ( m_repeatCheckItem==false && m_changedBlocksP0[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP4){
							if ( m_repeatCheckItem==false && m_changedBlocksP0[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						// Non-green heads take their pattern state with no delay; green ones get
						// no call in this chain.
						if (m_repeatCheckItem==false){
							if (m_colourSample[m_blockIndex].b==255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Island",0));
							}else if (m_colourSample[m_blockIndex].r==255){
								if (checkForEdge(m_blockIndex)){
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("High",0));
								}else{
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("HighSimple",0));
								}
							}else if(m_colourSample[m_blockIndex].g!=255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Low",0));
							}
						}
						m_changedBlocksP0.RemoveAt(0);
						m_changeItemState=true;
					}
				}
			}
			m_repeatCheck=true;
			if (m_changedBlocksP2.length>0 ) {
				m_minDistance=1000;
				m_blockIndex=((int)(m_changedBlocksP2[0]));
				foreach(Transform player in m_playerPositions){
					if (player!=null){
						if (getBlock(player.position)== m_blockIndex) {
							m_repeatCheck=false;
						}
					}
				}
				if (m_changedBlocksP2.length==1 && m_colourSample[m_blockIndex].g==255){
					m_changedBlocksP2.RemoveAt(0);
				}else{
					if (m_repeatCheck==true){
						m_repeatCheckItem=false;
						foreach (object block2 in m_changedBlocksP1){
							if ( m_repeatCheckItem==false && m_changedBlocksP2[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP3){
							if ( m_repeatCheckItem==false && m_changedBlocksP2[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP4){
							if ( m_repeatCheckItem==false && m_changedBlocksP2[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP0){
							if ( m_repeatCheckItem==false && m_changedBlocksP2[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						if (m_repeatCheckItem==false){
							if (m_colourSample[m_blockIndex].b==255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Island",0));
							}else if (m_colourSample[m_blockIndex].r==255){
								if (checkForEdge(m_blockIndex)){
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("High",0));
								}else{
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("HighSimple",0));
								}
							}else if(m_colourSample[m_blockIndex].g!=255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Low",0));
							}
						}
						m_changedBlocksP2.RemoveAt(0);
						m_changeItemState=true;
					}
				}
			}
			m_repeatCheck=true;
			if (m_changedBlocksP3.length>0) {
				m_minDistance=1000;
				m_blockIndex=((int)(m_changedBlocksP3[0]));
				foreach(Transform player in m_playerPositions){
					if (player!=null){
						if (getBlock(player.position)== m_blockIndex) {
							m_repeatCheck=false;
						}
					}
				}
				if (m_changedBlocksP3.length==1 && m_colourSample[m_blockIndex].g==255){
					m_changedBlocksP3.RemoveAt(0);
				}else{
					if (m_repeatCheck==true){
						m_repeatCheckItem=false;
						foreach (object block2 in m_changedBlocksP1){
							if ( m_repeatCheckItem==false && m_changedBlocksP3[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP2){
							if ( m_repeatCheckItem==false && m_changedBlocksP3[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP4){
							if ( m_repeatCheckItem==false && m_changedBlocksP3[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP0){
							if ( m_repeatCheckItem==false && m_changedBlocksP3[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						if (m_repeatCheckItem==false){
							if (m_colourSample[m_blockIndex].b==255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Island",0));
							}else if (m_colourSample[m_blockIndex].r==255){
								if (checkForEdge(m_blockIndex)){
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("High",0));
								}else{
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("HighSimple",0));
								}
							}else if(m_colourSample[m_blockIndex].g!=255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Low",0));
							}
						}
						m_changedBlocksP3.RemoveAt(0);
						m_changeItemState=true;
					}
				}
			}
			m_repeatCheck=true;
			if (m_changedBlocksP4.length>0) {
				m_minDistance=1000;
				m_blockIndex=((int)(m_changedBlocksP4[0]));
				foreach(Transform player in m_playerPositions){
					if (player!=null){
						if (getBlock(player.position)== m_blockIndex) {
							m_repeatCheck=false;
						}
					}
				}
				if (m_changedBlocksP4.length==1 && m_colourSample[m_blockIndex].g==255){
					m_changedBlocksP4.RemoveAt(0);
				}else{
					if (m_repeatCheck==true){
						m_repeatCheckItem=false;
						foreach (object block2 in m_changedBlocksP1){
							if ( m_repeatCheckItem==false && m_changedBlocksP4[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP2){
							if ( m_repeatCheckItem==false && m_changedBlocksP4[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP3){
							if ( m_repeatCheckItem==false && m_changedBlocksP4[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP0){
							if ( m_repeatCheckItem==false && m_changedBlocksP4[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						if (m_repeatCheckItem==false){
							if (m_colourSample[m_blockIndex].b==255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Island",0));
							}else if (m_colourSample[m_blockIndex].r==255){
								if (checkForEdge(m_blockIndex)){
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("High",0));
								}else{
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("HighSimple",0));
								}
							}else if(m_colourSample[m_blockIndex].g!=255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Low",0));
							}
						}
						m_changedBlocksP4.RemoveAt(0);
						m_changeItemState=true;
					}
				}
			}
			m_repeatCheck=true;
			if (m_changedBlocksP1.length>0 ) {
				m_minDistance=1000;
				m_blockIndex=((int)(m_changedBlocksP1[0]));
				foreach(Transform player in m_playerPositions){
					if (player!=null){
						if (getBlock(player.position)== m_blockIndex) {
							m_repeatCheck=false;
						}
					}
				}
				if (m_changedBlocksP1.length==1 && m_colourSample[m_blockIndex].g==255){
					m_changedBlocksP1.RemoveAt(0);
				}else{
					if (m_repeatCheck==true){
						m_repeatCheckItem=false;
						foreach (object block2 in m_changedBlocksP2){
							if ( m_repeatCheckItem==false && m_changedBlocksP1[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP3){
							if ( m_repeatCheckItem==false && m_changedBlocksP1[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP4){
							if ( m_repeatCheckItem==false && m_changedBlocksP1[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						foreach (object block2 in m_changedBlocksP0){
							if ( m_repeatCheckItem==false && m_changedBlocksP1[0].Equals(block2)){
								m_repeatCheckItem=true;
							}
						}
						if (m_repeatCheckItem==false){
							if (m_colourSample[m_blockIndex].b==255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Island",0));
							}else if (m_colourSample[m_blockIndex].r==255){
								if (checkForEdge(m_blockIndex)){
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("High",0));
								}else{
									StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("HighSimple",0));
								}
							}else if(m_colourSample[m_blockIndex].g!=255){
								StartCoroutine(m_blockScripts[m_blockIndex].changeBlockState("Low",0));
							}
						}
						m_changedBlocksP1.RemoveAt(0);
						m_changeItemState=true;
					}
				}
			}
			// Audio stops looping once the longest delay from the main pass has passed.
			if (m_startTime+m_timeDelay<Time.time && audio.loop==true){
				audio.loop=false;
			}
			// Yields once per frame so the held blocks are released over several frames.
			yield return new WaitForEndOfFrame();
			// Items and enemy spawn emitters are rechecked only on frames after something changed;
			// the flag starts true, so the first frame always checks.
			if (m_changeItemState==true){
				checkItems();
				((EnemySpawnManager)(GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager)))).refreshSpawnEmitterList();
				m_changeItemState=false;
			}
		}
		// Setting both lets advanceState(m_pattern) start the next pattern.
		m_pattern+=1;
		m_blockChangeComplete=true;
		// Waits out whatever remains of the longest delay before the audio and mesh steps.
		yield return new WaitForSeconds((m_startTime+m_timeDelay)-Time.time);
		audio.loop = false;
		yield return new WaitForSeconds(0.5f);
		// Merges the block meshes back into the proxies after the delayed changes have had half a
		// second more.
		buildMesh();
		yield break;
	}

	/// <summary>
	/// Sends every powerup and volt that sits on a block not green in the current pattern a
	/// message: "Remove" for powerups and "delayDestroy" with false for volts.
	/// </summary>
	public virtual void checkItems(){
		int m_blockIndex=0;
		GameObject[] powerups = GameObject.FindGameObjectsWithTag("powerup");
		foreach (GameObject item in powerups) {
			m_blockIndex=getBlock(item.transform.position);
			if (m_colourSample[m_blockIndex].g!=255){
				item.SendMessage("Remove",null);
			}
		}
		GameObject[] volts = GameObject.FindGameObjectsWithTag("volt");
		foreach (GameObject item in volts) {
			m_blockIndex=getBlock(item.transform.position);
			if (m_colourSample[m_blockIndex].g!=255){
				item.SendMessage("delayDestroy",false);
			}
		}
	}

	/// <summary>
	/// Coroutine that first disables spawners on all blocks, then polls every 0.1 seconds. When
	/// m_pattern equals _state and no change is running, it loads that pattern and starts
	/// changeBlocks.
	/// </summary>
	public virtual IEnumerator advanceState(int _state){
		bool m_done=false;
		foreach (blockScript block in m_blockScripts) {
			block.disableSpawners();
		}
		while (m_done==false) {
			// A request for a later pattern keeps polling until earlier changes have advanced
			// m_pattern that far.
			if (m_pattern==_state && m_blockChangeComplete==true) {
				setPattern(m_pattern);
				StartCoroutine(changeBlocks(m_pattern));
				m_done=true;
			}
			yield return new WaitForSeconds(0.1f);
		}
		yield break;
	}

	/// <summary>
	/// Turns a world position into a block index, with x from -7 to 7 mapping to columns 0–14 and z
	/// from -5 to 5 mapping to rows 0–10, clamped. With m_width 15, the origin maps to row 5 and
	/// column 7, giving 5 × 15 + 7 = 82.
	/// </summary>
	public virtual int getBlock(Vector3 _position){
		int m_row=Mathf.Clamp(Mathf.RoundToInt(_position.z+5),0,10)*m_width;
		int m_col=Mathf.Clamp(Mathf.RoundToInt(_position.x+7),0,14);
		return m_col+m_row;
	}

	/// <summary>
	/// Fills m_blockList from the children of m_blockPieces and orders them by insertion sort on x
	/// + z × 20.
	/// </summary>
	public virtual void sortBlocks(){
		m_blockList=new GameObject[m_blockPieces.childCount];
		GameObject current=null;
		int m_count=0;
		foreach(Transform block in m_blockPieces){
			m_blockList[m_count]=block.gameObject;
			m_count++;
		}
		// Each element moves left past every earlier element whose key is larger, then is dropped
		// into the gap.
		for (int i = 1; i < m_blockList.Length; i++){
			current = m_blockList[i];
			int j = i-1;
			bool exit = false;
			while(exit==false){
				// Weighting z by 20 outweighs any x spread under 20 units, so rows sort by z and
				// then by x within a row. For example, (3, 0, -2) has key -37 and sorts before
				// (-7, 0, -1) with key -27.
				if (m_blockList[j].transform.position.x+m_blockList[j].transform.position.z*20 > current.transform.position.x+current.transform.position.z*20) {
					m_blockList[j+1]=m_blockList[j];
					j--;
					if (j<0){
						exit=true;
					}
				}else{
					exit=true;
				}
			}
			m_blockList[j+1]=current;
		} 
	}
}
