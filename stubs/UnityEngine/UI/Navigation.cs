// Stand-in for the Unity engine API (UnityEngine.UI.Navigation), headless; see README.
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Holds only the mode; Unity's struct also keeps selectOn targets and wrapAround.
    /// </summary>
    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        [SerializeField]
        private Mode m_Mode;

        public Mode mode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }

        public static Navigation defaultNavigation
        {
            get
            {
                Navigation n = new Navigation();
                n.m_Mode = Mode.Automatic;
                return n;
            }
        }
    }
}
