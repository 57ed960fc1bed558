// Stand-in for Unity's uGUI package (UnityEngine.UI, UIBehaviour): the few debug-menu widgets the game touches, inert.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        // Never null, like Unity's (which falls back to a default material).
        public virtual Material material
        {
            get
            {
                if (m_Material == null) m_Material = (Material)Activator.CreateInstance(typeof(Material), true);
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        [SerializeField] private bool m_IsOn;

        /// <summary>
        /// The setter here only stores the flag. Unity's setter also invokes onValueChanged.
        /// </summary>
        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

        public int value
        {
            get { return m_Value; }
            // Nothing is notified here, while Unity's setter also refreshes the shown caption and
            // invokes onValueChanged. With no options, this stub stores the value as given.
            set { m_Value = m_Options.Count == 0 ? value : Mathf.Clamp(value, 0, m_Options.Count - 1); }
        }

        // A fresh list, so an Instantiate'd copy never clears its template's options.
        public void ClearOptions()
        {
            m_Options = new List<OptionData>();
            m_Value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                m_Options.Add(new OptionData(option));
            }
        }
    }
}
