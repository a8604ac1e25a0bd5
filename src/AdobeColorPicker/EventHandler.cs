/*
 * Declares a delegate type for handlers that take a sender object and event arguments.
 */
using System;

namespace AdobeColorPicker
{
  public delegate void EventHandler(object sender, System.EventArgs e);
}
