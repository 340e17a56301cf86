using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// Base of the bindable view models: raises PropertyChanged with the name taken from a property expression.
    /// </summary>
    public abstract class ExtendableBindableObject : BindableObject
    {
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(GetMemberInfo(property).Name);
        }

        private static System.Reflection.MemberInfo GetMemberInfo(Expression expression)
        {
            var lambda = (LambdaExpression)expression;
            var body = lambda.Body is UnaryExpression unary ? unary.Operand : lambda.Body;
            return ((MemberExpression)body).Member;
        }
    }
}
