// Stand-in for the extension runtime's utilities: the MEF composer and the adapter from console units
// to SDK units.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using CommonLib;
using CommonLib.Channels;
using Stw.Ssm.Common.Types.Units;

namespace Stw.Ssm.Runtime.Util.Composition
{
    /// <summary>
    /// One catalog that assemblies and folders are added to, and the container that composes from it;
    /// what is added after a composition reaches the recomposable imports.
    /// </summary>
    public class Composer
    {
        private readonly AggregateCatalog m_catalog = new AggregateCatalog();
        private CompositionContainer m_container = null;

        /// <summary>
        /// Takes a code base (a file:// URI) and loads the assembly from its local path.
        /// </summary>
        public void AddAssembly(string codeBase)
        {
            m_catalog.Catalogs.Add(new AssemblyCatalog(new Uri(codeBase).LocalPath));
        }

        public void AddDirectory(string path, bool recursive)
        {
            m_catalog.Catalogs.Add(new DirectoryCatalog(path));
            if (recursive)
            {
                foreach (string directory in Directory.GetDirectories(path))
                {
                    AddDirectory(directory, true);
                }
            }
        }

        public void Compose(object part)
        {
            if (m_container == null)
            {
                m_container = new CompositionContainer(m_catalog);
            }
            m_container.ComposeParts(part);
        }
    }
}

namespace Stw.Ssm.Runtime.Util.ModelAdapters
{
    [Export]
    public class ModelAdapter
    {
        /// <summary>
        /// The SDK unit for a console unit, by its channel type; null for any other object.
        /// </summary>
        public SsmUnit GetSsmUnit(BaseObj unitInfo)
        {
            BaseUnit unit = unitInfo as BaseUnit;
            if (unit == null)
            {
                return null;
            }

            SsmUnit ssmUnit;
            switch (unit.ChannelType)
            {
                case CHANNEL_TYPE.SITE: ssmUnit = new SsmSite(); break;
                case CHANNEL_TYPE.CAMERA: ssmUnit = new SsmCamera(); break;
                case CHANNEL_TYPE.RECORDER: ssmUnit = new SsmDevice(); break;
                case CHANNEL_TYPE.ALARMIN: ssmUnit = new SsmAlarmIn(); break;
                case CHANNEL_TYPE.ALARMOUT: ssmUnit = new SsmAlarmOut(); break;
                case CHANNEL_TYPE.TRAN: ssmUnit = new SsmTransactionServer(); break;
                default: return null;
            }
            ssmUnit.Id = unit.Uuid;
            ssmUnit.Name = unit.Name;
            ssmUnit.ParentId = unit.ParentUuid;
            return ssmUnit;
        }
    }
}
