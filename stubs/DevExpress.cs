// Stand-in for DevExpress MVVM, which the package registry here does not serve. It makes no
// proxy types: a view model is the object that its constructor makes.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DevExpress.Mvvm.DataAnnotations
{
    /// <summary>
    /// Marks a view model that ViewModelSource makes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class POCOViewModelAttribute : Attribute
    {
    }
}

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        /// <summary>
        /// Makes the view model by running the constructor expression given.
        /// </summary>
        public static T Create<T>(Expression<Func<T>> constructor)
        {
            return constructor.Compile()();
        }
    }

    public static class POCOViewModelExtensions
    {
        /// <summary>
        /// Tells of a change of the property named. With no proxy type there is no PropertyChanged
        /// event to raise: the property is only checked to be one.
        /// </summary>
        public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> property)
        {
            if (!(((MemberExpression)property.Body).Member is System.Reflection.PropertyInfo))
                throw new ArgumentException("Not a property", nameof(property));
        }
    }
}

namespace DevExpress.Xpf.CodeView
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
