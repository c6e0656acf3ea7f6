/*
 * Describes a tab: its caption, the control type to create, and an optional archive type that
 * limits where it applies. GetControlInstance creates the control on demand and hands it the
 * migration profile through a public DataSource property when the control has one.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace Belveza.ECM.Migration.Common
{
    public class UITab
    {
        private Type        _arcBaseType;
        private string      _caption;
        private Type        _controlType;
        

        #region properties
        public Type ArcBaseType
        {
            get
            {
                return _arcBaseType;
            }
            set
            {
                _arcBaseType = value;
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
            }
        }

        public Type ControlType
        {
            get
            {
                return _controlType;
            }
            set
            {
                _controlType = value;
            }
        }
       
        #endregion

        public virtual Control GetControlInstance(MigrationProfile migProfile, ArchiveBase arcBase)
        {
            Control ctl = null;
            
            if ( _controlType != null )
            {
                // A null ArcBaseType matches any archive. Otherwise the archive's exact runtime
                // type must match, so a subclass of ArcBaseType does not qualify and null is
                // returned.
                if (_arcBaseType == null || _arcBaseType.Equals(arcBase.GetType()) )
                {
                    ctl = (Control)Activator.CreateInstance(_controlType);
                    // The profile is passed by reflection, so any control with a public instance
                    // DataSource property receives it; controls without one are returned unbound.
                    PropertyInfo pi = ctl.GetType().GetProperty("DataSource", BindingFlags.Instance | BindingFlags.Public);
                    if (pi != null)
                        pi.SetValue(ctl, migProfile, null);
                }
            }
            return ctl;
        }
    }
}
