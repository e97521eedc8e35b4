/*
 * Exports the shared indexed-folder settings to MEF. Composition injects the path mapper, which is
 * passed to the N11 common defaults object that the base class wraps.
 */
using System;
using System.ComponentModel.Composition;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmAppConfig
{
    [Export(typeof(ISharedIndexedFolderSettings)), CLSCompliant(false)]
    public class SharedIndexedFolderSettingsN11Common : SharedIndexedFolderSettings
    { 
        [ImportingConstructor]
        public SharedIndexedFolderSettingsN11Common(IObjectIdPathMapper pathMapper) : base(new IndexedFolderSettingsN11Common(pathMapper))
        {
        }
    }
}
