/*
 * Sets up a utility icon from a rank, a texture and an id. Rank 1 hides both extra meshes, rank 2
 * shows the rank-2 mesh, and rank 3 shows both; then the texture and id are applied.
 */
using System;
using UnityEngine;

[Serializable]
public class utilityIconSelect : MonoBehaviour
{
	public int iconIndex;
	public int utilityID;
	public weaponSelectSetup weaponScript;
	public Transform rank2Mesh;
	public Transform rank3Mesh;
	public utilityIconSelect()
	{
	}

	public virtual void setItemInfo(Texture2D icon, int rank, int utilID)
	{
		// A rank outside 1 to 3 leaves both meshes' renderers as they were, but the texture and id
		// are still set.
		switch (rank)
		{
		case 1:
			rank2Mesh.renderer.enabled = false;
			rank3Mesh.renderer.enabled = false;
			break;
		case 2:
			rank2Mesh.renderer.enabled = true;
			rank3Mesh.renderer.enabled = false;
			break;
		case 3:
			rank2Mesh.renderer.enabled = true;
			rank3Mesh.renderer.enabled = true;
			break;
		}
		renderer.material.mainTexture = icon;
		utilityID = utilID;
	}
}
