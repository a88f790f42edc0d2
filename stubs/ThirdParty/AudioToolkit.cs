// Stand-in for the ClockStone Audio Toolkit (not available here): AudioController keeps category volumes/pause state, the categories that the host sets for items and categories (the toolkit's AudioController asset) and the current music, and plays each audio id as an AudioObject (a GameObject with an AudioSource on a placeholder clip named after the id); no sound.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    class Category { public float volume = 1f; public bool paused; public string parent; }

    static readonly Dictionary<string, Category> categories = new Dictionary<string, Category>();
    static readonly Dictionary<string, string> itemCategories = new Dictionary<string, string>();
    static readonly List<AudioObject> playing = new List<AudioObject>();
    static AudioController() { Host.Resetting += Reset; }
    static AudioObject currentMusic;

    // ---- host side: the toolkit's item/category set-up lives in the AudioController asset, which is not here ----

    /// <summary>Host: forgets categories, item categories, the current music and the list of played objects.</summary>
    public static void Reset() { categories.Clear(); itemCategories.Clear(); playing.Clear(); currentMusic = null; }
    /// <summary>Host: the asset's set-up: the category that an audio item is in.</summary>
    public static void SetItemCategory(string audioID, string category) { itemCategories[audioID] = category; }
    /// <summary>Host: the asset's set-up: the category that a category sits under.</summary>
    public static void SetCategoryParent(string category, string parent) { Get(category).parent = parent; }

    // ---- toolkit API ----

    public static AudioObject Play(string audioID) { return Play(audioID, Vector3.zero, null); }
    public static AudioObject Play(string audioID, Transform parentObj)
    {
        return Play(audioID, parentObj != null ? parentObj.position : Vector3.zero, parentObj);
    }
    public static AudioObject Play(string audioID, Vector3 worldPosition) { return Play(audioID, worldPosition, null); }
    public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj)
    {
        return Create(audioID, worldPosition, parentObj, 1f, 0f, 0f, false);
    }

    public static AudioObject PlayMusic(string audioID) { return PlayMusic(audioID, 1f, 0f, 0f); }
    public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
    {
        StopMusic(0f);
        // Music items loop (the asset's item settings are not here; the game reads the running track's time).
        currentMusic = Create(audioID, Vector3.zero, null, volume, delay, startTime, true);
        return currentMusic;
    }

    public static bool StopMusic(float fadeOut)
    {
        AudioObject m = GetCurrentMusic();
        currentMusic = null;
        if (m == null) return false;
        m.Stop(fadeOut);
        return true;
    }

    public static AudioObject GetCurrentMusic() { return currentMusic != null ? currentMusic : null; }

    public static void SetCategoryVolume(string name, float volume) { Get(name).volume = volume; ApplyAll(); }

    public static void PauseCategory(string categoryName, float fadeOut)
    {
        Get(categoryName).paused = true;
        Prune();
        foreach (AudioObject o in playing) if (InCategory(o.category, categoryName)) o.Pause();
    }

    public static void UnpauseCategory(string categoryName, float fadeIn)
    {
        Get(categoryName).paused = false;
        Prune();
        foreach (AudioObject o in playing) if (InCategory(o.category, categoryName) && !IsCategoryPaused(o.category)) o.Unpause();
    }

    public static bool IsCategoryPaused(string name)
    {
        for (int depth = 0; name != null && depth < 32; depth++)
        {
            Category c;
            if (!categories.TryGetValue(name, out c)) return false;
            if (c.paused) return true;
            name = c.parent;
        }
        return false;
    }

    // Volume of a category including its parents.
    internal static float CategoryVolume(string name)
    {
        float v = 1f;
        for (int depth = 0; name != null && depth < 32; depth++)
        {
            Category c;
            if (!categories.TryGetValue(name, out c)) break;
            v *= c.volume;
            name = c.parent;
        }
        return v;
    }

    static bool InCategory(string itemCategory, string name)
    {
        for (int depth = 0; itemCategory != null && depth < 32; depth++)
        {
            if (itemCategory == name) return true;
            Category c;
            if (!categories.TryGetValue(itemCategory, out c)) return false;
            itemCategory = c.parent;
        }
        return false;
    }

    static Category Get(string name)
    {
        Category c;
        if (!categories.TryGetValue(name, out c)) categories[name] = c = new Category();
        return c;
    }

    static void Prune() { playing.RemoveAll(o => o == null); }
    static void ApplyAll() { Prune(); foreach (AudioObject o in playing) o.ApplyVolume(); }

    static AudioObject Create(string audioID, Vector3 position, Transform parent, float volume, float delay, float startTime, bool loop)
    {
        if (string.IsNullOrEmpty(audioID)) { Debug.LogWarning("Audio item with name '" + audioID + "' does not exist"); return null; }
        GameObject go = new GameObject(audioID);
        go.transform.position = position;
        if (parent != null) go.transform.parent = parent;
        AudioSource src = go.AddComponent<AudioSource>();
        src.playOnAwake = false;
        src.clip = new AudioClip(audioID, 1f);
        src.loop = loop;
        AudioObject ao = go.AddComponent<AudioObject>();
        string cat;
        ao.audioID = audioID;
        ao.category = itemCategories.TryGetValue(audioID, out cat) ? cat : null;
        ao.volumeItem = volume;
        ao.ApplyVolume();
        src.time = startTime;
        if (delay > 0f) src.Play((ulong)(delay * 44100f)); else src.Play();  // Unity 4: delay in samples at 44.1 kHz
        playing.Add(ao);
        return ao;
    }
}

/// <summary>One played audio item: removes its GameObject when its clip ends or when stopped.</summary>
public class AudioObject : MonoBehaviour
{
    public string audioID { get; internal set; }
    public string category { get; internal set; }
    internal float volumeItem = 1f;
    float fadeLength, fadeLeft;
    bool paused, stopping;

    AudioSource source { get { return GetComponent<AudioSource>(); } }

    public float audioTime
    {
        get { AudioSource s = source; return s != null ? s.time : 0f; }
        set { AudioSource s = source; if (s != null) s.time = value; }
    }

    public void Stop() { Stop(0f); }
    public void Stop(float fadeOut)
    {
        if (fadeOut > 0f && !paused) { stopping = true; fadeLength = fadeLeft = fadeOut; return; }
        AudioSource s = source;
        if (s != null) s.Stop();
        stopping = true;
        Destroy(gameObject);
    }

    public void Pause() { AudioSource s = source; if (s != null && s.isPlaying) { s.Pause(); paused = true; } }
    public void Unpause() { if (!paused) return; paused = false; AudioSource s = source; if (s != null) s.Play(); }

    internal void ApplyVolume()
    {
        AudioSource s = source;
        if (s == null) return;
        float fade = stopping && fadeLength > 0f ? Mathf.Clamp01(fadeLeft / fadeLength) : 1f;
        s.volume = volumeItem * AudioController.CategoryVolume(category) * fade;
    }

    void Update()
    {
        if (paused) return;
        AudioSource s = source;
        if (stopping && fadeLength > 0f)
        {
            fadeLeft -= Time.deltaTime;
            ApplyVolume();
            if (fadeLeft <= 0f) { fadeLength = 0f; Stop(0f); }
            return;
        }
        if (s == null || !s.isPlaying) { stopping = true; Destroy(gameObject); }
    }
}

/// <summary>A reference to a pooled object that reads as null once the object is gone.</summary>
public class PoolableReference<T> where T : Component
{
    T obj;
    public PoolableReference() { }
    public PoolableReference(T reference) { obj = reference; }
    public T Get() { return obj != null ? obj : null; }
}
