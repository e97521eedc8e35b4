namespace DTTextEdit
{
    /// <summary>
    /// The text box of the title editor, in which a title's text is typed and styled.
    /// </summary>
    public class DTTextBox : System.Windows.Controls.TextBox
    {
    }
}
