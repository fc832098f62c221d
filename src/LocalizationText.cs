using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    /// <summary>
    /// Shows the text for keyString. There is no translation table, so the key itself is shown.
    /// </summary>
    public class LocalizationText : MonoBehaviour
    {
        private string key;

        public string keyString
        {
            get { return key; }
            set
            {
                key = value;
                GetComponent<Text>().text = value;
            }
        }
    }
}
