// A small stand-in for MvvmCross written for this project: the view-model base and its interface.

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        /// <summary>Receives the request's parameters; called by MvxViewModelLoader before Start.</summary>
        void Init(IMvxBundle parameters);

        /// <summary>Called once, after every Init.</summary>
        void Start();
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        protected MvxViewModel()
        {
        }

        /// <summary>Passes the parameters on to InitFromBundle (a null bundle becomes an empty one).</summary>
        public void Init(IMvxBundle parameters)
        {
            InitFromBundle(parameters ?? new MvxBundle());
        }

        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
        }

        public virtual void Start()
        {
        }
    }
}
