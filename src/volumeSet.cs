using UnityEngine;

//Added at run time: sets the object's AudioSource to the player's volume of its type
[System.Serializable]
public class volumeSet : MonoBehaviour {
	public volumeType m_volumeType;

	public virtual void Start() {
		// Objects without an AudioSource are left alone. A volume type not listed keeps its
		// current volume.
		if (audio) {
			switch (m_volumeType) {
			case volumeType.sfx:
				audio.volume = GameManager.getVolumeSFX();
				break;
			case volumeType.voice:
				audio.volume = GameManager.getVolumeVoice();
				break;
			case volumeType.music:
				audio.volume = GameManager.getVolumeMusic();
				break;
			}
		}
	}
}
