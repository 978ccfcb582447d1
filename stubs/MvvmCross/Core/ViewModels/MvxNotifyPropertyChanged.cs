// A small stand-in for MvvmCross written for this project: property-change notification.

using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>Raises PropertyChanged synchronously, on the calling thread.</summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Raises for the property named by the lambda, e.g. RaisePropertyChanged(() => Name).</summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(PropertyName(property));
        }

        public virtual void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                // Real MvvmCross by default marshals this raise onto the UI thread; in this stub
                // the handlers run inline, on whichever thread changed the property.
                handler(this, changedArgs);
            }
        }

        private static string PropertyName<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            var body = property.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
            {
                body = unary.Operand;
            }

            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property, as in () => Name.", nameof(property));
            }
            return member.Member.Name;
        }
    }
}
