/*
 * Describes one field on a keywording form: its name, caption, external name and position, and
 * whether it is visible or read-only. All of these can be set freely.
 */
using System;

namespace Belveza.ECM.Migration.Common
{
    public class KeywordingFormElement
    {
        private bool m_readOnly;
        private bool m_visible;
        private string m_caption = string.Empty;
        private string m_externalName = string.Empty;
        /// <summary>
        /// -1 means no position has been assigned.
        /// </summary>
        private int m_index = -1;
        private string m_name = string.Empty;

        /// <summary>
        /// Leaves the element hidden and editable, with empty names and caption.
        /// </summary>
        public KeywordingFormElement()
        {
            
        }

        /// <summary>
        /// The caption starts equal to the name, so the element has a display label before one is
        /// set; the element stays editable.
        /// </summary>
        public KeywordingFormElement(string name, bool visible)
        {
            m_name = name;
            m_visible = visible;
            m_caption = name;
        }

        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        public string ExternalName
        {
            get { return m_externalName; }
            set { m_externalName = value; }
        }

        public int Index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public bool ReadOnly
        {
            get { return m_readOnly; }
            set { m_readOnly = value; }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

    }
}
