/*
 * Internal exception that carries only a message, handed to Exception.
 */
using System;

namespace LANDEFEN.UI.UILib.FileDialog
{
  internal class InvalidNameException : Exception
  {
    public InvalidNameException(string errorMessage) : base(errorMessage)
    { }
  }
}
