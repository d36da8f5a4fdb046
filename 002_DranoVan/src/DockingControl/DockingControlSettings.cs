/*
 * Persists a docking panel's width and content type as local settings, raising a change event when
 * either value actually changes. The type lives only as a Type object, and tName is its
 * assembly-qualified name, so writing either property updates the other. SaveNode and LoadNode
 * write and read both values under the keys "Width" and "Type".
 */
using DranoVan.Tools;
using System;

namespace DranoVan.DockingControl
{
    public class DockingControlSettings : SettingsNode
    {
        /// <summary>
        /// Starts at -1 and stays there until a width is set or loaded.
        /// </summary>
        double m_dWidth = -1;
        Type m_pType = null;

        public DockingControlSettings() : base(SettingsTypeEnum.None)
        {

        }
            

        public double Width
        {
            set
            {
                if (m_dWidth != value)
                {
                    m_dWidth = value;
                    RaisePropertyChanged("Width");
                }
            }

            get
            {
                return m_dWidth;
            }
        }

        public Type Type
        {
            set
            {
                if (m_pType != value)
                {
                    m_pType = value;
                    // tName reads its value from m_pType, so here its setter sees the same name,
                    // changes nothing and raises no "tName" event.
                    tName = value?.AssemblyQualifiedName;
                    RaisePropertyChanged("Type");
                }
            }

            get
            {
                return m_pType;
            }
        }

        public string tName
        {
            set
            {
                if (tName != value)
                {
                    // Type.GetType returns null for a name it cannot resolve, which clears the
                    // stored type. A null value leaves the type as it is but still raises the
                    // event.
                    if(value != null)
                        m_pType = Type.GetType(value);
                    RaisePropertyChanged("tName");
                }
            }

            get
            {
                return m_pType?.AssemblyQualifiedName;
            }
        }

        public override void SaveNode()
        {
            SaveValue<double>(Width, "Width", DranoVan.Tools.SettingsTypeEnum.Local);
            SaveValue<string>(tName, "Type", DranoVan.Tools.SettingsTypeEnum.Local);
        }

        public override bool LoadNode()
        {
            bool bReturn = true;

            // The current values are passed as fallbacks, and the single bReturn flag is shared by
            // both loads.
            Width = LoadValue<double>("Width", DranoVan.Tools.SettingsTypeEnum.Local, Width, ref bReturn);
            tName = LoadValue<string>("Type", DranoVan.Tools.SettingsTypeEnum.Local, tName, ref bReturn);

            return bReturn;
        }
    }
}
