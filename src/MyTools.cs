using UnityEngine;

namespace UITools
{
    public static class MyTools
    {
        /// <summary>
        /// Puts _go under _parent with no offset, turn or scale left over.
        /// </summary>
        public static void BindChild(Transform _parent, GameObject _go)
        {
            _go.transform.SetParent(_parent, false);
            _go.transform.localPosition = Vector3.zero;
            _go.transform.localRotation = Quaternion.identity;
            _go.transform.localScale = Vector3.one;
        }
    }
}
