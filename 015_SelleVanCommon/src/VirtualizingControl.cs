/*
 * Defers building its content: the decorator stays empty until it wraps a new ContentControl that
 * applies VirtualizingTemplate to its DataContext, and _isVirtualizing marks that such a child
 * exists. The child is made when VirtualizingEnable turns false, when a template arrives while
 * VirtualizingCondition is true or the feature is off, or when the condition turns true with the
 * feature on. It is dropped when the template is cleared, or when the condition turns false with
 * the feature on. Later DataContext changes are pushed into the existing child.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.Common
{
    public class VirtualizingControl : Decorator
    {
        public override void BeginInit()
        {
            base.BeginInit();
            // The DataContext handler is attached here, so it is in place only when BeginInit is
            // called, as XAML loading does.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(VirtualizingControl_DataContextChanged);
        }

        private void VirtualizingControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Assumes the child is the ContentControl built by this class.
            if (Child != null)
                (Child as ContentControl).Content = e.NewValue;
        }



        public bool VirtualizingEnable
        {
            get { return (bool)GetValue(VirtualizingEnableProperty); }
            set { SetValue(VirtualizingEnableProperty, value); }
        }

        public static readonly DependencyProperty VirtualizingEnableProperty =
            DependencyProperty.Register("VirtualizingEnable", typeof(bool), typeof(VirtualizingControl),
            new UIPropertyMetadata(true, OnVirtualizingEnableChanged));

        private static void OnVirtualizingEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingControl virtualControl = d as VirtualizingControl;
            if (virtualControl != null)
            {
                if (e.NewValue is bool)
                {
                    // Change callbacks fire only on a real change, and the default is true, so
                    // only a switch to false gets here. Switching back to true leaves any child in
                    // place.
                    if ((bool)e.NewValue == false && !virtualControl._isVirtualizing)
                    {
                        ContentControl content = new ContentControl();
                        content.ContentTemplate = virtualControl.VirtualizingTemplate;
                        content.Content = virtualControl.DataContext;
                        virtualControl.Child = content;
                        virtualControl._isVirtualizing = true;
                    }
                }
            }
        }


        

        public DataTemplate VirtualizingTemplate
        {
            get { return (DataTemplate)GetValue(VirtualizingTemplateProperty); }
            set { SetValue(VirtualizingTemplateProperty, value); }
        }

        public static readonly DependencyProperty VirtualizingTemplateProperty =
            DependencyProperty.Register("VirtualizingTemplate", typeof(DataTemplate), typeof(VirtualizingControl),
                                        new UIPropertyMetadata(null, OnVirtualizingTemplateChanged));

        private bool _isVirtualizing;

        private static void OnVirtualizingTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingControl virtualControl = d as VirtualizingControl;
            if (virtualControl != null)
            {
                if (e.NewValue is DataTemplate)
                {
                    // Unlike the other two callbacks, this one does not check _isVirtualizing, so
                    // a new template replaces an existing child. Either XAML order works: if
                    // VirtualizingCondition is set true before the template, its callback skips
                    // for lack of a template and this one builds the child.
                    if (virtualControl.VirtualizingCondition || !virtualControl.VirtualizingEnable)
                    {
                        ContentControl content = new ContentControl();
                        content.ContentTemplate = e.NewValue as DataTemplate;
                        content.Content = virtualControl.DataContext;
                        virtualControl.Child = content;
                        virtualControl._isVirtualizing = true;
                    }
                }
                else
                {
                    // A null or non-template value removes the child even when the feature is off.
                    virtualControl.Child = null;
                    virtualControl._isVirtualizing = false;
                }
            }
        }

        public bool VirtualizingCondition
        {
            get { return (bool)GetValue(VirtualizingConditionProperty); }
            set { SetValue(VirtualizingConditionProperty, value); }
        }

        public static readonly DependencyProperty VirtualizingConditionProperty =
            DependencyProperty.Register("VirtualizingCondition", typeof(bool), typeof(VirtualizingControl),
                                        new UIPropertyMetadata(false, OnVirtualizingConditionChanged));

        private static void OnVirtualizingConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingControl virtualControl = d as VirtualizingControl;
            if (virtualControl != null)
            {
                // With the feature off, changes to the condition neither create nor remove the
                // child.
                if (!virtualControl.VirtualizingEnable)
                {
                    return;
                }
                //针对bool型属性,而且在这个属性作为条件的时候 只转响一次
                if ((bool)e.NewValue)
                {
                    if (virtualControl.VirtualizingTemplate != null &&
                        !virtualControl._isVirtualizing)
                    {
                        ContentControl content = new ContentControl();
                        content.ContentTemplate = virtualControl.VirtualizingTemplate;
                        content.Content = virtualControl.DataContext;
                        virtualControl.Child = content;
                        virtualControl._isVirtualizing = true;
                    }
                }
                else
                {
                    // Turning the condition false discards the child, so the next true builds a
                    // fresh one from the current DataContext.
                    virtualControl.Child = null;
                    virtualControl._isVirtualizing = false;
                }
            }
        }


    }
}
