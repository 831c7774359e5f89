// Stand-in for the maker's A/B test server client: one of the game's registered groups, drawn at random once and kept in save data.
using Core.Utils;
using UnityEngine;

namespace Evrario
{
    public class ClientAB : MonoSingleton<ClientAB>
    {
        private object[] m_groups = new object[0];

        public void SetGroups(params object[] groups)
        {
            m_groups = groups;
        }

        public object GetCurrentGroup()
        {
            int index = SaveDataManager.GetInt("AB_GROUP", -1);
            if (index < 0 || index >= m_groups.Length)
            {
                index = Random.Range(0, m_groups.Length);
                SaveDataManager.SetInt("AB_GROUP", index);
            }
            return m_groups[index];
        }
    }
}
