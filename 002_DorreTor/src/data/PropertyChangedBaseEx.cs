/*
 * An extension lets setters raise change notification from a lambda such as `p => p.Title` instead
 * of a hard-coded string. It reads the member name from the expression tree and passes it to the
 * string overload on `NotifyBaseClass`.
 */
using System;
using System.Linq.Expressions;

namespace DorreTor.data
{
    public static class PropertyChangedBaseEx
    {      
        
      public static void NotifyPropertyChanged<T, TProperty>(this T propertyChangedBase, Expression<Func<T, TProperty>> expression) where T : NotifyBaseClass
        {     
            // Only a direct member access is accepted, and `p => p.A.B` yields "B", the last
            // member.
            var body = expression.Body as MemberExpression;      
            if (body != null)         
            {          
                string propertyName = body.Member.Name;            
                propertyChangedBase.NotifyPropertyChanged(propertyName);       
            }       
            else        
            {     
                // Any other body, such as a method call, is rejected.
                throw new ArgumentException("The expression must access a member.", "expression");
            }    
        }
    }
}
