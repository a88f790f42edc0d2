/*
 * Runs a set of escalators and blocks through numbered stages. Start looks up the escalator_attach
 * and blockScriptEscalator components from the two inspector arrays and stores them in parallel
 * arrays. It then resets six blocks, waits five seconds and starts five escalators moving.
 * advanceState reads those cached arrays, so it depends on Start having reached its first yield.
 * For stage 1 to 5 it turns enemy spawning off, sets new block states and escalator target speeds,
 * and turns spawning back on at the end of the frame. The fixed indices require at least six
 * blocks and five escalators.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class escalatorManager : MonoBehaviour
{
 /// <summary>
 /// Each entry needs an escalator_attach component, because Start stores whatever GetComponent
 /// returns and setSpeed is later called on it.
 /// </summary>
 public GameObject[] m_escalatorList;

 /// <summary>
 /// Shares its index with m_escalatorList, so entry i is the script on escalator object i.
 /// </summary>
 private escalator_attach[] m_escalatorScripts;

 /// <summary>
 /// Each entry needs a blockScriptEscalator component, and indices 0 to 5 are used directly, so at
 /// least six entries are required.
 /// </summary>
 public GameObject[] m_blockList;
 private blockScriptEscalator[] m_blockScripts;



 public virtual IEnumerator Start()
 {
  // The array is sized from the inspector list, so the two arrays always have the same length.
  m_escalatorScripts = new escalator_attach[m_escalatorList.Length];
  {
   var escalatorIndex = 0;
   while ((escalatorIndex < m_escalatorList.Length))
   {
    m_escalatorScripts[escalatorIndex] = (escalator_attach)m_escalatorList[escalatorIndex].GetComponent(typeof(escalator_attach));
    escalatorIndex++;
   }
  }
  m_blockScripts = new blockScriptEscalator[m_blockList.Length];
  {
   var blockIndex = 0;
   while ((blockIndex < m_blockList.Length))
   {
    m_blockScripts[blockIndex] = (blockScriptEscalator)m_blockList[blockIndex].GetComponent(typeof(blockScriptEscalator));
    blockIndex++;
   }
  }
  // Each changeState coroutine runs up to its first yield and then continues alongside the others,
  // so the six block resets overlap in time. The arguments match the reset used in stages 3 and 6.
  StartCoroutine_Auto(m_blockScripts[0].changeState(0, 0, 0, false));
  StartCoroutine_Auto(m_blockScripts[1].changeState(0, 0, 0, false));
  StartCoroutine_Auto(m_blockScripts[2].changeState(0, 0, 0, false));
  StartCoroutine_Auto(m_blockScripts[3].changeState(0, 0, 0, false));
  StartCoroutine_Auto(m_blockScripts[4].changeState(0, 0, 0, false));
  StartCoroutine_Auto(m_blockScripts[5].changeState(0, 0, 0, false));
  // The escalators stay at their starting speed of 0 for five seconds before any ramp begins.
  yield return new WaitForSeconds(5);
  // setSpeed(target, seconds) ramps from the current speed. Escalators 0, 2 and 3 go to +1 and
  // escalators 1 and 4 go to -1, each reaching its target after five seconds.
  m_escalatorScripts[0].setSpeed(1, 5);
  m_escalatorScripts[1].setSpeed(-1, 5);
  m_escalatorScripts[2].setSpeed(1, 5);
  m_escalatorScripts[3].setSpeed(1, 5);
  m_escalatorScripts[4].setSpeed(-1, 5);
 }

 /// <summary>
 /// state is an object, and the Boo runtime equality compares a boxed integer by value. A value
 /// other than 1 to 6 changes nothing. Stage 6 leaves spawning untouched and has no yield, so it
 /// finishes in the same frame.
 /// </summary>
 public virtual IEnumerator advanceState(object _state)
 {
  var state = _state;
  // Spawning stays off while the new layout is applied.
  if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(state, 1))
  {
   ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(false);
   StartCoroutine_Auto(m_blockScripts[0].changeState(0, 0, 1, false));
   StartCoroutine_Auto(m_blockScripts[1].changeState(0, 0, 1, false));
   StartCoroutine_Auto(m_blockScripts[2].changeState(0, 0, 1, false));
   StartCoroutine_Auto(m_blockScripts[3].changeState(0, 0, 1, false));
   StartCoroutine_Auto(m_blockScripts[4].changeState(0, 0, 1, false));
   StartCoroutine_Auto(m_blockScripts[5].changeState(0, 0, 1, false));
   m_escalatorScripts[0].setSpeed(-1, 3);
   m_escalatorScripts[1].setSpeed(1, 3);
   m_escalatorScripts[2].setSpeed(-1, 3);
   m_escalatorScripts[3].setSpeed(-1, 3);
   m_escalatorScripts[4].setSpeed(1, 3);
   // Spawning is turned back on only at the end of this frame. By then each block coroutine has
   // run to its first yield and every escalator has its new target.
   yield return new WaitForEndOfFrame();
   ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(true);
  }
  else
  {
   if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(state, 2))
   {
    ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(false);
    // Blocks 0, 2, 3 and 5 get the second argument 2 and true, while blocks 1 and 4 get the reset
    // values.
    StartCoroutine_Auto(m_blockScripts[0].changeState(0, 2, 0, true));
    StartCoroutine_Auto(m_blockScripts[1].changeState(0, 0, 0, false));
    StartCoroutine_Auto(m_blockScripts[2].changeState(0, 2, 1, true));
    StartCoroutine_Auto(m_blockScripts[3].changeState(0, 2, 1, true));
    StartCoroutine_Auto(m_blockScripts[4].changeState(0, 0, 0, false));
    StartCoroutine_Auto(m_blockScripts[5].changeState(0, 2, 0, true));
    // After stage 1, escalator 2 reverses direction: it ramps from -1 to +2 over five seconds and
    // passes through 0 at about 1.67 seconds.
    m_escalatorScripts[0].setSpeed(-2, 5);
    m_escalatorScripts[1].setSpeed(2, 5);
    m_escalatorScripts[2].setSpeed(2, 5);
    m_escalatorScripts[3].setSpeed(-2, 5);
    m_escalatorScripts[4].setSpeed(2, 5);
    yield return new WaitForEndOfFrame();
    ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(true);
   }
   else
   {
    if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(state, 3))
    {
     ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(false);
     StartCoroutine_Auto(m_blockScripts[0].changeState(0, 0, 0, false));
     StartCoroutine_Auto(m_blockScripts[1].changeState(0, 0, 0, false));
     StartCoroutine_Auto(m_blockScripts[2].changeState(0, 0, 0, false));
     StartCoroutine_Auto(m_blockScripts[3].changeState(0, 0, 0, false));
     StartCoroutine_Auto(m_blockScripts[4].changeState(0, 0, 0, false));
     StartCoroutine_Auto(m_blockScripts[5].changeState(0, 0, 0, false));
     // All escalators slow to a stop over two seconds, and every block goes back to the reset
     // values.
     m_escalatorScripts[0].setSpeed(0, 2);
     m_escalatorScripts[1].setSpeed(0, 2);
     m_escalatorScripts[2].setSpeed(0, 2);
     m_escalatorScripts[3].setSpeed(0, 2);
     m_escalatorScripts[4].setSpeed(0, 2);
     yield return new WaitForEndOfFrame();
     ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(true);
    }
    else
    {
     if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(state, 4))
     {
      ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(false);
      // The speeds return to magnitude 1 with a one-second ramp.
      StartCoroutine_Auto(m_blockScripts[0].changeState(0, 0, 1, false));
      StartCoroutine_Auto(m_blockScripts[1].changeState(0, 0, 0, false));
      StartCoroutine_Auto(m_blockScripts[2].changeState(0, 0, 1, false));
      StartCoroutine_Auto(m_blockScripts[3].changeState(0, 0, 1, false));
      StartCoroutine_Auto(m_blockScripts[4].changeState(0, 0, 0, false));
      StartCoroutine_Auto(m_blockScripts[5].changeState(0, 0, 1, false));
      m_escalatorScripts[0].setSpeed(1, 1);
      m_escalatorScripts[1].setSpeed(-1, 1);
      m_escalatorScripts[2].setSpeed(-1, 1);
      m_escalatorScripts[3].setSpeed(1, 1);
      m_escalatorScripts[4].setSpeed(-1, 1);
      yield return new WaitForEndOfFrame();
      ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(true);
     }
     else
     {
      if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(state, 5))
      {
       ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(false);
       // This is the only stage where the first changeState argument differs per block, taking the
       // values 0, 0.5 and 1.
       StartCoroutine_Auto(m_blockScripts[0].changeState(0f, 2, 0, true));
       StartCoroutine_Auto(m_blockScripts[1].changeState(0.5f, 2, 1, true));
       StartCoroutine_Auto(m_blockScripts[2].changeState(1f, 2, 1, true));
       StartCoroutine_Auto(m_blockScripts[3].changeState(0f, 2, 0, true));
       StartCoroutine_Auto(m_blockScripts[4].changeState(1f, 2, 1, true));
       StartCoroutine_Auto(m_blockScripts[5].changeState(0.5f, 2, 1, true));
       m_escalatorScripts[0].setSpeed(2, 3);
       m_escalatorScripts[1].setSpeed(-2, 3);
       m_escalatorScripts[2].setSpeed(-2, 3);
       m_escalatorScripts[3].setSpeed(2, 3);
       m_escalatorScripts[4].setSpeed(-2, 3);
       yield return new WaitForEndOfFrame();
       ((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager))).setSpawnEnabled(true);
      }
      else
      {
       if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(state, 6))
       {
        // This stage matches stage 3 but uses a one-second stop and does not toggle spawning.
        StartCoroutine_Auto(m_blockScripts[0].changeState(0, 0, 0, false));
        StartCoroutine_Auto(m_blockScripts[1].changeState(0, 0, 0, false));
        StartCoroutine_Auto(m_blockScripts[2].changeState(0, 0, 0, false));
        StartCoroutine_Auto(m_blockScripts[3].changeState(0, 0, 0, false));
        StartCoroutine_Auto(m_blockScripts[4].changeState(0, 0, 0, false));
        StartCoroutine_Auto(m_blockScripts[5].changeState(0, 0, 0, false));
        m_escalatorScripts[0].setSpeed(0, 1);
        m_escalatorScripts[1].setSpeed(0, 1);
        m_escalatorScripts[2].setSpeed(0, 1);
        m_escalatorScripts[3].setSpeed(0, 1);
        m_escalatorScripts[4].setSpeed(0, 1);
       }
      }
     }
    }
   }
  }
 }
}
