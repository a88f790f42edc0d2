/// <summary>
/// Pairs an upgrade kind, which defaults to none, with an array of numeric values.
/// </summary>
[System.Serializable]
public class upgradeType {
    public upgradeTypes upgrade;
    public float[] upgradeValue;
    
    public upgradeType () {
        upgrade = upgradeTypes.none;
    }
}
