using UnityEngine;

[System.Serializable]
public class levelSelectRank : MonoBehaviour
{
	public GameObject[] m_rankIcons;		//	Rank icons of a level select menu button, one per mark (GameManager.setScore)
	private string m_levelScene;			//	Scene of the level the button loads
	
	public levelSelectRank()
	{
		m_levelScene = string.Empty;
	}
	
	public void setLevelScene(string _levelScene)
	{
		m_levelScene = _levelScene;
	}
	
	public void evaulateRank()
	{
		//	Display the icon of the level's best mark for the number of players now joined, if any
		int mark = PlayerPrefs.GetInt(m_levelScene + "Mark" + GameManager.Script().getActorCount(), -1);
		// A missing record (-1) or a mark beyond the icons hides every icon.
		for(int i=0; i<m_rankIcons.Length; i++) m_rankIcons[i].SetActive(i == mark);
	}
}
