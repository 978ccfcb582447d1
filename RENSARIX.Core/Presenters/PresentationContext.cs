/*
 * Names of the two presentation contexts that view models pass in PresentationArgs.
 */
namespace RENSARIX.Core.Presenters
{
    public static class PresentationContext
    {
        public static readonly string Root = "Root";
		public static readonly string ModalNav = "ModalNav";
    }
}
