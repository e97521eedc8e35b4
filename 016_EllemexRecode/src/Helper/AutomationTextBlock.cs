using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// AutomationTextBlock
    /// 
    /// This class depends on the fact that WPF by design doesn’t invoke the IsControlElementCore method of an outer peer when it is a 
    /// wrapper for an inner peer that does control the same content. This means that to make a textblock a content element, we have to 
    /// supply a custom element peer of our own and override IsControlElementCore on that peer. However this wouldn’t make the textblock an ContentElement
    /// as WPF by design will invoke the get_IsContentElementProperty method, if the ContentElement is also supported (using an interface). 
    /// 
    /// We originally did not intent to define this textblock as a content element, but because WPF would then override the provider for the ControlType property
    /// with the result that the textblock still couldn't be used via the content view, we have to change that behaviour.
    /// </summary>
    public class AutomationTextBlock : TextBlock
    {
        /// <summary>
        /// Supplies a peer that reports the text block as a control element so it appears in the
        /// control view of accessibility tools.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomTextBlockAutomationPeer(this);
        }

        private class CustomTextBlockAutomationPeer : TextBlockAutomationPeer
        {
            public CustomTextBlockAutomationPeer(TextBlock textBlock) : base(textBlock)
            {
                
            }

            /// <summary>
            /// Always true, overriding the text block default.
            /// </summary>
            protected override bool IsControlElementCore()
            {
                return true;
            }
        }
    }
}
