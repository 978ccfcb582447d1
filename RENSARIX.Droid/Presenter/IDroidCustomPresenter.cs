/*
 * Contract for linking view model types to IDroidViewHost instances, added by Register and removed
 * by Unregister.
 */
using System;

namespace RENSARIX.Droid.Presenter
{
    public interface IDroidCustomPresenter
    {
        void Register(Type viewModelType, IDroidViewHost host);
        void Unregister(Type viewModelType);
    }
}
