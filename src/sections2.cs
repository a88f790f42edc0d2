/*
 * Steps a second level's layout through four stages, one per advanceState call with value 1; other
 * values are ignored. The stages play geometry animations, switch groups of objects off or on, and
 * run light and projector animations. The last stage adds a camera shake, a particle pulse and a
 * sound.
 */
using UnityEngine;

[System.Serializable]
public class sections2 : MonoBehaviour
{
	public Animation animationNode;
	public Transform[] m_wave1_disable;
	public Transform[] m_wave2_disable;
	public Transform[] m_wave3_disable;

	public Transform[] m_wave3_enable;

	public Transform innerSpawnNodes;
	public Transform outerSpawnNodes;
	public Animation lightAnimation;
	public Animation m_projectorAnimation;

	private int currentState = 0;

	public virtual void advanceState(int _value)
	{
		if(_value == 1)
		{
			// Calls after the fourth reach no case and only refresh the spawn emitter list.
			currentState++;

			switch(currentState)
			{
				case 1:
					animationNode.Play("pillar_down");

					foreach(Transform t2 in m_wave1_disable)
					{
						t2.gameObject.SetActive(false);
					}
					m_projectorAnimation.Play();
					// Iterating an Animation yields its AnimationStates; the projector plays at
					// half speed here, and the next stage sets it back to normal speed.
					foreach(AnimationState A in m_projectorAnimation)
					{
						A.speed = 0.5f;
					}
				break;

				case 2:
					animationNode.Play("middle_down");

					foreach(Transform t3 in m_wave2_disable)
					{
						t3.gameObject.SetActive(false);
					}

					lightAnimation.Play("w1_sections_lights01");

					foreach(AnimationState A2 in m_projectorAnimation)
					{
						A2.speed = 1;
					}
				break;

				case 3:
					animationNode.Play("corridor_down");

					foreach(Transform t in m_wave3_disable)
					{
						t.gameObject.SetActive(false);
					}

					foreach(Transform t1 in m_wave3_enable)
					{
						t1.gameObject.SetActive(true);
					}

					innerSpawnNodes.gameObject.SetActive(false);
					outerSpawnNodes.gameObject.SetActive(true);

					lightAnimation.CrossFade("w1_sections_lights02");

					m_projectorAnimation.CrossFade("energyProjectorEnd", 1);
				break;

				case 4:
					iTween.PunchPosition(GameObject.Find("Main Camera Shake"), new Vector3(0, 1.5f, 0), 1.25f);
					m_endPulse.Play();
					AudioController.Play("w1CapcitorExplosion");
					lightAnimation.CrossFade("w1_sections_lights03", 0.125f);
					m_projectorAnimation.CrossFade("energyProjectorStop", 0.25f);
				break;
			}

			// Runs after each accepted call, whatever the stage.
			EnemySpawnManager SpawnManager = GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>();
			SpawnManager.refreshSpawnEmitterList();
		}
	}

	public ParticleSystem m_endPulse;
}
