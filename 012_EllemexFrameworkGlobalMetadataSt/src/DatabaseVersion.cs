/*
 * Pairs a version with a setup script resource name and a custom setup callback that receives an
 * adapter and a version.
 */
using System.ComponentModel.Composition;

using Ellemex.Framework.SmmBasics;

namespace Ellemex.Framework.GlobalMetadataStore
{
	struct DatabaseVersion
	{
		internal string SetupScriptResource;
		internal System.Version Version;
		internal System.Action<IDataStorageAdapter, System.Version> CustomSetupAction;
	}
}
