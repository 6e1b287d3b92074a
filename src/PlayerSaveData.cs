using System.Collections;
using UnityEngine;
using Solmevio.Patterns;
using Solmevio.Utils;
using System.Linq;

#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Collections.Generic;


using Solmevio.JSON;

public class PlayerSaveData
{
    public Player m_pPlayer = null;

    public List<Missionsave> m_lMissionSave = null;
    public List<Worldsave> m_lWorldSave = null;

    public List <RenrenorModelBase> m_lSaves = null;

    public PlayerSaveData(Player pPlayer,Hashtable pProgressData=null)
    {
        m_pPlayer = pPlayer;

        Init(pProgressData);
    }

    public void LoadModel<T>(ArrayList pList) where T : RenrenorModelBase, new()
    {
        foreach (Hashtable hast in pList)
        {
            T pModel = new T();
            pModel.Load(hast.HashtabletoDictionary<string, string>());
            m_lSaves.Add(pModel);
        }
    }

    public void Init(Hashtable pProgressData)
    {
        if (pProgressData == null)
        {
            return;
        }

        m_lSaves = new List <RenrenorModelBase >();

        JsonObjectHelper pData = new JsonObjectHelper(pProgressData);

        if (pData.IsInitialized())
        {
            ArrayList pList = pData.ToArray("missionsave");

            if (pList != null)
            {
                LoadModel<Missionsave>(pList);
            }

            pList = pData.ToArray("worldsave");

            if (pList != null)
            {
                LoadModel<Worldsave>(pList);
            }
            pList = pData.ToArray("inventorysave");

            if (pList != null)
            {
                LoadModel<Inventory>(pList);
            }
        }
    }

    public List<RenrenorModelBase> GetSaves()
    {
        return m_lSaves;
    }


}
