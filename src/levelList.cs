/*
 * Maps scene names onto an Inspector-ordered level list to choose what loads, and what the button
 * says, after a level ends. getLevelIndex is shared by getNextLevel, getNextLevelName and
 * setStageReached, and it returns the next playable entry, not the current one. Boss levels divert
 * to level select while a character unlock is pending in PlayerPrefs.
 */
using System;
using UnityEngine;
[System.Serializable]
public class levelEntry
{
    public string m_name;
    public string m_scene;
    public levelType m_type;
}
//Management system for end-level menus, responsible for transitioning between levels
public class levelList : MonoBehaviour
{
    public bool m_allowWhitebox;
    public levelEntry[] m_mainLevels;
    public levelList ()
    {
        this.m_allowWhitebox = true;
    }

    /// <summary>
    /// Returns the index of the first playable entry after _scene, skipping blank scenes and, when
    /// whitebox is off, whitebox entries. For example, [A, B(whitebox), C] with whitebox off gives
    /// 2 for A, and -1 for C or an unknown scene.
    /// </summary>
    private int getLevelIndex (string _scene)
    {
        int i = default(int);
        i = 0;
        while(i < this.m_mainLevels.Length)
        {
            if(this.m_mainLevels[i].m_scene == _scene)
            {
            i++;
            break;
            }
            i++;
        }
        while(i < this.m_mainLevels.Length && (this.m_mainLevels[i].m_scene == string.Empty || !this.m_allowWhitebox && this.m_mainLevels[i].m_type == levelType.whitebox))
        i++;
        return i < this.m_mainLevels.Length ? i : -1;
    }

    public virtual levelType getLevelType (string _scene)
    {
        int i = default(int);
        i = 0;
        while(i < this.m_mainLevels.Length)
        {
            if(this.m_mainLevels[i].m_scene == _scene)
            {
            return this.m_mainLevels[i].m_type;
            }
            i++;
        }
        return levelType.normal;
    }

    public virtual string getNextLevel (string _scene)
    {
        int i = this.getLevelIndex(_scene);
        levelType type = this.getLevelType(_scene);
        // An unknown or final scene, or any tutorial, sends the player to level select.
        if(i == -1 || type == levelType.tutorial)
        return "LevelSelect";
        if(type == levelType.boss && PlayerPrefs.GetInt("unlockCharacterPending", 0) > PlayerPrefs.GetInt("unlockCharacter", 0))
        return "LevelSelect";
        return this.m_mainLevels[i].m_scene;
    }

    public virtual string getNextLevelName (string _scene)
    {
        int i = this.getLevelIndex(_scene);
        levelType type = this.getLevelType(_scene);
        // Checked before the -1 case, so a tutorial gets this label even when it is the last
        // entry.
        if(type == levelType.tutorial)
        return "Android Select";
        if(type == levelType.boss && PlayerPrefs.GetInt("unlockCharacterPending", 0) > PlayerPrefs.GetInt("unlockCharacter", 0))
        return "Continue";
        if(i == -1)
        return "Level Select";
        return "next - " + this.m_mainLevels[i].m_name;
    }

    public virtual string getFirstLevel () => this.m_mainLevels[0].m_scene;
    public virtual levelEntry[] getMainLevels ()
    {
        levelEntry[] levelEntries = new levelEntry[this.m_mainLevels.Length];
        int i = 0;
        while(i < levelEntries.Length)
        {
            levelEntries[i] = new levelEntry();
            levelEntries[i].m_name = this.m_mainLevels[i].m_name;
            levelEntries[i].m_type = this.m_mainLevels[i].m_type;
            // Blanks whitebox scenes when they are disallowed; getLevelIndex skips these blank
            // entries.
            if(this.m_allowWhitebox || levelEntries[i].m_type != levelType.whitebox)
            levelEntries[i].m_scene = this.m_mainLevels[i].m_scene;
            else
            levelEntries[i].m_scene = string.Empty;
            i++;
        }
        return levelEntries;
    }

    public virtual void setStageReached (string currentLevel)
    {
        // Stores the index of the entry after currentLevel, and only when it exceeds the saved
        // value, so progress never goes down.
        int i = this.getLevelIndex(currentLevel);
        if(i > PlayerPrefs.GetInt("stageReached", 0))
        PlayerPrefs.SetInt("stageReached", i);
    }
    public void Main () {}
}
