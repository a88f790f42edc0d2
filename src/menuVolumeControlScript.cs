/*
 * Runs a volume slider in the menu for one volume type. The slider's mask texture offset shows the
 * level, and the level can be set by clicking or dragging along the bar, by left/right steps, or
 * by a reset. adjustVolume is the shared path: it clamps the level, drives the preview
 * AudioSource, can save to PlayerPrefs, and moves the mask. Sound-effect and voice sliders replay
 * their preview after a change.
 */
using UnityEngine;

[System.Serializable]
public class menuVolumeControlScript : MonoBehaviour {
    public Color m_colorSelected;
    public Color m_colorUnselected;
    public volumeType m_volumeType;
    public AudioSource m_source;
    public Renderer[] m_bars;
    private selectMenu m_menuParent;

    public menuVolumeControlScript() {
        m_volumeType = volumeType.sfx;
    }

    public virtual void Start() {
        float value = GameManager.getRawVolume(m_volumeType);
        // Offset is 1 - value - 0.03125, so a stored value of 0.5 gives 0.46875.
        renderer.material.SetTextureOffset("_MaskTex", new Vector2(1 - value - 0.03125f, 0));
    }

    public virtual void register(selectMenu _menuParent) {
        m_menuParent = _menuParent;
    }

    public virtual void setCollision(bool _value) {
        collider.enabled = _value;
    }

    public virtual void OnMouseEnter() {
        if (m_menuParent)
            m_menuParent.OnMouseEnter();
    }

    public virtual void OnMouseExit() {
        if (m_menuParent)
            m_menuParent.OnMouseExit();
    }

    public virtual void OnMouseDrag() {
        // Dragging repeats the click raycast, so the level follows the pointer.
        OnMouseDown();
    }

    /// <summary>
    /// Releasing the mouse replays the sfx or voice preview at the new level.
    /// </summary>
    public virtual void OnMouseUp() {
        if (m_source && (m_volumeType == volumeType.sfx || m_volumeType == volumeType.voice)) {
            m_source.Stop();
            m_source.Play();
        }
    }

    public virtual void adjustVolume(float _volume, bool _setVolume) {
        float volume = Mathf.Clamp(_volume, 0, 1);
        if (m_source) {
            if (volume == 0)
                m_source.mute = true;
            else
                m_source.mute = false;
            // Volume is squared for the source, so a slider value of 0.5 plays at 0.25, and 0 also
            // mutes it.
            m_source.volume = volume * volume;
        }
        string key = null;
        switch (m_volumeType) {
        case volumeType.sfx:
            key = "volumeSfx";
            break;
        case volumeType.voice:
            key = "volumeVoice";
            break;
        case volumeType.music:
            key = "volumeMusic";
            // Music starts again once the level rises above zero if it had stopped.
            if (m_source && !m_source.isPlaying && volume > 0)
                m_source.Play();
            break;
        }
        // Reset passes false, so this call does not write PlayerPrefs.
        if (_setVolume)
            PlayerPrefs.SetFloat(key, volume);
        renderer.material.SetTextureOffset("_MaskTex", new Vector2(1 - volume - 0.03125f, 0));
    }

    public virtual void OnMouseDown() {
        RaycastHit hit = new RaycastHit();
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (collider.Raycast(ray, out hit, 100)) {
            // Local x from 0.5 to -0.5 maps to a level from 0 to 1, so the bar's centre (x = 0)
            // gives 0.5 and points outside the range are clamped.
            float vol = Mathf.InverseLerp(0.5f, -0.5f, transform.InverseTransformPoint(hit.point).x);
            adjustVolume(vol, true);
        }
    }

    public virtual void selected(bool _value) {
        Color color;
        if (!(_value)) {
            color = m_colorUnselected;
        }
        else {
            color = m_colorSelected;
        }
        renderer.material.SetColor("_TintColor", color);
        foreach (var bar in m_bars) bar.material.SetColor("_TintColor", color);
    }

    public virtual void horizontalChange(int _change) {
        // Each unit step changes the level by 0.1, and a negative change raises it: a raw value of
        // 0.5 with _change = -1 gives 0.6.
        adjustVolume(GameManager.getRawVolume(m_volumeType) + (_change * -0.1f), true);
        if (m_source && (m_volumeType == volumeType.sfx || m_volumeType == volumeType.voice)) {
            m_source.Stop();
            m_source.Play();
        }
    }

    public virtual void resetToDefault() {
        adjustVolume(GameManager.resetRawVolume(m_volumeType), false);
    }
}
