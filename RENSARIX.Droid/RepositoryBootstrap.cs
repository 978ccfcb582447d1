/*
 * Lets MvvmCross setup load the repository plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using RENSARIX.Repository;

namespace RENSARIX.Droid
{
    public class RepositoryBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
