/*
 * A serializable bullet pattern made only of plain value fields, with no behaviour.
 */
using UnityEngine;

[System.Serializable]
public class bulletPatternType {
  public float delay;
  public int loop;
  public float rotation;
  public int shots;
  public int skipStep;
  public int skipCount;
  public float speed;
  public float skew;
}
