/*
 * Keeps a rolling window of 100 samples drawn as a LineRenderer graph. Setup must run before
 * AddPoint, because AddPoint reads the array that Setup allocates.
 */
using UnityEngine;

[System.Serializable]
public class GraphLineScript : MonoBehaviour {

  Vector3[] m_points;

  public void Setup(Color _color) {
    m_points = new Vector3[100];
    for (int i = 0; i < m_points.Length; i++) {
      // The x positions run from 2.0 at index 0 down to 0.02 at index 99, so the last slot sits
      // nearest the origin.
      m_points[i] = new Vector3((m_points.Length - i) * 0.02f, 0, 0);
    }
    (GetComponent(typeof(LineRenderer)) as LineRenderer).SetVertexCount(m_points.Length);
    (GetComponent(typeof(LineRenderer)) as LineRenderer).SetColors(_color, _color);
  }

  public void AddPoint(float _value) {
    int i;
    // Each y value moves one slot toward index 0, and the oldest sample drops off, so the graph
    // scrolls as new values arrive.
    for (i = 0; i < m_points.Length-1; i++) {
      m_points[i].y = m_points[i + 1].y;
    }
    // The newest value always goes in the last slot, at x 0.02.
    m_points[m_points.Length-1].y = _value;
    for (i = 0; i < m_points.Length; i++) {
      (GetComponent(typeof(LineRenderer)) as LineRenderer).SetPosition(i, m_points[i]);
    }

  }
}
