/*
 * Declares a handler type taking plain EventArgs under the AutoIndentHookerHandler name.
 */
using System;

namespace DTTextEdit
{
    public delegate void AutoIndentHookerHandler(object sender, EventArgs e);
}
