/*
 * Holds the Inspector-set roster of avatars and weapon lists, and resolves each player's avatar
 * from PlayerPrefs so that no two players share one. Per-player getters go through playerAvatar,
 * which re-runs the check and saves the result on every call. Per-avatar getters index the roster
 * directly.
 */
using System;
using UnityEngine;
[System.Serializable]
public class avatarType
{
    public bool m_active;
    public int m_unlock;
    public string name;
    public Transform avatar;
    public Transform select;
    public Transform selectNew;
    public Texture2D texture;
    public Color color;
    public Transform primaryWeapon;
    public Texture2D primaryBadge;
    public Transform secondaryWeapon;
    public Texture2D secondaryBadge;
    public avatarType ()
    {
        this.m_active = true;
    }

}
//Storage for all available weapons, controls save-data to remember player weapon preferences
public class weaponList : MonoBehaviour
{
    public Transform[] primaryWeapon;
    public Transform[] secondaryWeapon;
    public avatarType[] avatarCharacters;
    /// <summary>
    /// Player 0 becomes "p1"; this prefix forms PlayerPrefs keys such as "p1Avatar" and
    /// "p1PrimaryWeapon".
    /// </summary>
    public string idString (int value) => "p" + (value + 1);
    public virtual int getAvatarCount () => this.avatarCharacters.Length;
    public virtual bool getAvatarValid (int _index) => this.avatarCharacters[_index].m_active;
    public virtual int getAvatarUnlock (int _index) => this.avatarCharacters[_index].m_unlock;
    /// <summary>
    /// Weapon type 0 means primary and any other value means secondary; the player's index is first
    /// mapped to an avatar.
    /// </summary>
    public virtual Transform getPlayerWeapon (int playerID, int weaponType) => weaponType == 0 ? this.avatarCharacters[this.playerAvatar(playerID)].primaryWeapon : this.avatarCharacters[this.playerAvatar(playerID)].secondaryWeapon;
    /// <summary>
    /// Unlike getPlayerWeapon, this uses the index as an avatar index directly.
    /// </summary>
    public virtual Transform getAvatarWeapon (int playerID, int weaponType) => weaponType == 0 ? this.avatarCharacters[playerID].primaryWeapon : this.avatarCharacters[playerID].secondaryWeapon;
    /// <summary>
    /// Reads the saved choice, which is 0 when no key exists.
    /// </summary>
    public virtual int getWeaponIndex (int playerID, int weaponType) => weaponType == 0 ? PlayerPrefs.GetInt(this.idString(playerID) + "PrimaryWeapon") : PlayerPrefs.GetInt(this.idString(playerID) + "SecondaryWeapon");
    public virtual Transform getWeapon (int weaponType, int weaponID)
    {
        int index = 0;
        if(weaponType == 0)
        {
        index = weaponID;
        // IDs past the end fall back to the last weapon; for example, ID 7 with five primaries
        // returns index 4.
        if(index >= this.primaryWeapon.Length)
        index = this.primaryWeapon.Length - 1;
        return this.primaryWeapon[index];
        }
        else
        {
        index = weaponID;
        if(index >= this.secondaryWeapon.Length)
        index = this.secondaryWeapon.Length - 1;
        return this.secondaryWeapon[index];
        }
    }

    /// <summary>
    /// Returns the player's saved avatar unless a lower-numbered player already resolves to it; in
    /// that case it takes the lowest avatar index that no lower player holds. For example, with
    /// p1Avatar=2 and p2Avatar=2, player 0 keeps 2 and player 1 takes 0, which is free. Each lower
    /// player is resolved by recursion, not read from storage.
    /// </summary>
    public virtual int playerAvatarCheck (int playerID)
    {
        // Is -1 when no avatar is saved for this player.
        int result = PlayerPrefs.GetInt(this.idString(playerID) + "Avatar", -1);
        for (int i = 0; i < playerID; i++)
        {
            if(result == this.playerAvatarCheck(i))
            result = -1;
        }
        if(result != -1)
        return result;
        int assign = 0;
        while(result == -1)
        {
            result = assign;
            for (int i = 0; i < playerID; i++)
            {
                if(result == this.playerAvatarCheck(i))
                result = -1;
            }
            assign++;
        }
        return result;
    }

    public virtual int playerAvatar (int playerID)
    {
        int index = playerAvatarCheck(playerID);
        // Saves the resolved index so later calls and sessions start from it.
        PlayerPrefs.SetInt(this.idString(playerID) + "Avatar", index);
        return index;
    }

    public virtual string getPlayerName (int playerID) => this.avatarCharacters[this.playerAvatar(playerID)].name;
    public virtual Transform getPlayerAvatar (int playerID) => this.avatarCharacters[this.playerAvatar(playerID)].avatar;
    public virtual Transform getPlayerSelect (int playerID) => this.avatarCharacters[this.playerAvatar(playerID)].select;
    public virtual Texture2D getPlayerTexture (int playerID) => this.avatarCharacters[this.playerAvatar(playerID)].texture;
    public virtual Color getPlayerColor (int playerID) => this.avatarCharacters[this.playerAvatar(playerID)].color;
    public virtual Transform getAvatar (int avatarID) => this.avatarCharacters[avatarID].avatar;
    public virtual string getAvatarName (int _index) => this.avatarCharacters[_index].name;
    /// <summary>
    /// Returns selectNew, whereas getPlayerSelect returns the avatar's select transform.
    /// </summary>
    public virtual Transform getSelect (int _avatar) => this.avatarCharacters[_avatar].selectNew;
    public virtual Texture2D getAvatarTexture (int avatarID) => this.avatarCharacters[avatarID].texture;
    public virtual Color getAvatarColor (int avatarID) => this.avatarCharacters[avatarID].color;
    public virtual Texture2D getWeaponBadgeTexture (int _avatar, int _weaponType) => _weaponType == 0 ? this.avatarCharacters[_avatar].primaryBadge : this.avatarCharacters[_avatar].secondaryBadge;
    public void Main () {}
}
