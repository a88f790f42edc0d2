/*
 * Advances the level layout through three fixed stages, one per advanceState call. Each stage
 * moves pillar and corridor geometry, spawn nodes and lights, and cross-fades between two
 * ambient-occlusion textures on a shared material. Update eases blendVal toward blendTarget so the
 * fade runs over time. Each texture swap goes into the slot that the previous stage faded out.
 */
using UnityEngine;

//This class is used to rearange objects in the scene, or make new boolean events executed once per playthrough.

[System.Serializable]
public class sections : MonoBehaviour
{
	public Animation animationNode;
	public Transform pillarPhysics;
	public Transform pillarFloorPhysics;
	public Transform corridorPhysics;
	public Transform innerSpawnNodes;
	public Transform outerSpawnNodes;
	public Animation lightAnimation;

	public Material aoMaterial;

	public Texture2D[] aoTextures;

	//-----set up ao texture system
	private float blendVal = 0.0f;
	private float blendTarget = 0.0f;

	private int currentState = 0;

	void Start()
	{
		aoMaterial.SetTexture("_MainTex", aoTextures[0]);
		aoMaterial.SetTexture("_SubTex", aoTextures[1]);

		aoMaterial.SetColor("_MainColor", Color.white);
		aoMaterial.SetColor("_SubColor", new Color(1, 1, 1, 0));
	}

	void Update()
	{
		// blendVal moves one unit per second without overshooting, so a full fade takes one
		// second; at 0.25 the main colour's alpha is 0.75 and the sub colour's alpha is 0.25.
		if(blendVal < blendTarget)		//detects that the target is higher than current blend
		{
			blendVal += Time.deltaTime;
			if (blendVal > blendTarget)
				blendVal = blendTarget;

			aoMaterial.SetColor("_MainColor", Color.Lerp(Color.white, new Color(1, 1, 1, 0), blendVal));
			aoMaterial.SetColor("_SubColor", Color.Lerp(new Color(1, 1, 1, 0), Color.white, blendVal));
		}
		else if(blendVal > blendTarget)		//or that we are higher than the target
		{
			blendVal -= Time.deltaTime;
			if (blendVal < blendTarget)
				blendVal = blendTarget;

			aoMaterial.SetColor("_MainColor", Color.Lerp(Color.white, new Color(1, 1, 1, 0), blendVal));
			aoMaterial.SetColor("_SubColor", Color.Lerp(new Color(1, 1, 1, 0), Color.white, blendVal));
		}
	}

	public virtual void advanceState(int value)
	{
		// The argument is ignored; the counter alone picks the stage, and calls after the third
		// change nothing.
		currentState++;

		switch(currentState)
		{
			case 1:
				blendTarget = 1.0f;
				animationNode.Play("pillar_down");

				pillarPhysics.gameObject.layer = 10;
				pillarPhysics.gameObject.tag = "invisible";

				innerSpawnNodes.gameObject.SetActive(false);

				EnemySpawnManager SpawnManager = GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>();
				SpawnManager.refreshSpawnEmitterList();
			break;

			case 2:
				// Stage 1 drove the _MainColor alpha toward zero, so this swap stays faded until
				// blendTarget returns to zero.
				aoMaterial.SetTexture("_MainTex", aoTextures[2]);

				blendTarget = 0.0f;
				animationNode.Play("corridor_down");

				corridorPhysics.collider.isTrigger = true;
				corridorPhysics.gameObject.layer = 14;

				outerSpawnNodes.gameObject.SetActive(true);

				EnemySpawnManager spawnManger = GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>();
				spawnManger.refreshSpawnEmitterList();

				lightAnimation.Play("whitebox_sections_lights1");
			break;

			case 3:
				// Likewise, stage 2 drove the _SubColor alpha toward zero before this texture
				// changes.
				aoMaterial.SetTexture("_SubTex", aoTextures[3]);
				blendTarget = 1.0f;

				animationNode.Play("pillar_up");

				pillarPhysics.collider.isTrigger = true;
				pillarPhysics.gameObject.layer = 14;
				pillarPhysics.gameObject.tag = "Untagged";

				pillarFloorPhysics.collider.isTrigger = false;
				pillarFloorPhysics.gameObject.layer = 11;

				lightAnimation.CrossFade("whitebox_sections_lights2");
			break;
		}
	}
}
