using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class pathBehaviour : MonoBehaviour
{
    private int m_nextPathCheck;
    private GameObject[] m_playerTargets;
    private pathType[] m_paths;

    public virtual void Start()
    {
        m_playerTargets = GameObject.FindGameObjectsWithTag("player");
        RefreshPaths();
    }

    public virtual void RefreshPaths()
    {
        GameObject[] array =
            GameObject.FindGameObjectsWithTag("path");
        m_paths = new pathType[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            m_paths[i] = new pathType();
        }
        for (int j = 0; j < array.Length; j++)
        {
            m_paths[j].position = array[j].transform.position;
        }
        m_nextPathCheck = 0;
        for (int k = 0; k < m_paths.Length; k++)
        {
            calculateLOS();
        }
    }

    public virtual void FixedUpdate()
    {
        if (m_paths.Length != 0)
        {
            calculateLOS();
        }
    }

    public virtual void calculateLOS()
    {
        float num2 = float.PositiveInfinity;
        float num3 = default(float);
        int layerMask = 3584;
        RaycastHit hit = new RaycastHit();
        m_paths[m_nextPathCheck].los = false;
        m_paths[m_nextPathCheck].losLevel = 10;
        for (int i = 0; i < m_playerTargets.Length; i++)
        {
            if (((cactus_behaviour)m_playerTargets[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable() &&
                !Physics.Linecast(
                     m_paths[m_nextPathCheck].position + new Vector3(0f, 0.25f, 0f),
                     m_playerTargets[i].transform.position + new Vector3(0f, 0.25f, 0f),
                     out hit,
                     layerMask))
            {
                m_paths[m_nextPathCheck].los = true;
                m_paths[m_nextPathCheck].losLevel = 0;
                num3 = (m_playerTargets[i].transform.position - 
                         m_paths[m_nextPathCheck].position).sqrMagnitude;
                if (num3 < num2)
                {
                    num2 = num3;
                }
            }
        }
        if (m_paths[m_nextPathCheck].losLevel == 10)
        {
            for (int j = 0; j < m_paths.Length; j++)
            {
                if (!RuntimeServices.EqualityOperator(
                        m_paths[j],
                        m_paths[m_nextPathCheck]) && m_paths[j].losLevel < 
                    m_paths[m_nextPathCheck].losLevel &&
                    !Physics.Linecast(
                        m_paths[m_nextPathCheck].position + new Vector3(0f, 0.25f, 0f),
                        m_paths[j].position + new Vector3(0f, 0.25f, 0f),
                        out hit,
                        layerMask))
                {
                    num3 = (m_paths[j].position - 
                            m_paths[m_nextPathCheck].position).sqrMagnitude;
                    if (m_paths[j].losLevel == m_paths[m_nextPathCheck].losLevel - 1)
                    {
                        if (num3 < num2)
                        {
                            num2 = num3;
                        }
                    }
                    else
                    {
                        m_paths[m_nextPathCheck].losLevel = m_paths[j].losLevel + 1;
                        num2 = num3;
                    }
                }
            }
        }
        m_paths[m_nextPathCheck].sqrDistance = num2;
        sortPaths();
        m_nextPathCheck++;
        if (m_nextPathCheck >= 
            m_paths.Length)
        {
            m_nextPathCheck = 0;
        }
    }

    public virtual void sortPaths()
    {
        pathType pathType = null;
        int num = default(int);
        int num2 = default(int);
        bool flag = default(bool);
        num = 1;
        while (num < m_paths.Length)
        {
            pathType = m_paths[num];
            num2 = num - 1;
            flag = false;
            while (!flag)
            {
                if (m_paths[num2].losLevel > pathType.losLevel ||
                    (m_paths[num2].losLevel == pathType.losLevel && 
                    m_paths[num2].sqrDistance > pathType.sqrDistance))
                {
                    m_paths[num2 + 1] = m_paths[num2];
                    num2--;
                    if (num2 < 0)
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
            }
            m_paths[num2 + 1] = pathType;
            num++;
        }
    }

    public virtual Vector3 GetGoal(Vector3 currentPosition)
    {
        int i = 0;
        int layerMask = 3584;
        RaycastHit hit = new RaycastHit();
        while (i < m_paths.Length && 
            m_paths[i].losLevel < 10)
        {
            if (!Physics.Linecast(
                m_paths[i].position + new Vector3(0f, 0.25f, 0f),
                currentPosition + new Vector3(0f, 0.25f, 0f),
                out hit,
                layerMask))
            {
                return m_paths[i].position;
            }
            i++;
        }
        return new Vector3(0f, -1f, 0f);
    }

    public virtual Vector3 GetGoalVision(Vector3 currentPosition)
    {
        int i = 0;
        int layerMask = 2560;
        RaycastHit hit = new RaycastHit();
        while (i < m_paths.Length && 
            m_paths[i].losLevel < 10)
        {
            if (!Physics.Linecast(
                m_paths[i].position + new Vector3(0f, 0.25f, 0f),
                currentPosition + new Vector3(0f, 0.25f, 0f),
                out hit,
                layerMask))
            {
                return m_paths[i].position;
            }
            i++;
        }
        return new Vector3(0f, -1f, 0f);
    }
}
