/*
 * Picks the content template each time the content changes: subclasses override SelectTemplate,
 * and the base version returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorreTor.module
{
    //用来处理不同数据类型使用不同部分的
    public abstract class DataTemplateSelector : ContentControl
    {
        public virtual DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            return null;
        }

        protected override void OnContentChanged(Object oldContent, Object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // The template is chosen after the base handling, from the new content, with this
            // control as the container.
            this.ContentTemplate = SelectTemplate(newContent, this);
        }
    }
}
