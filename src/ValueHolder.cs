/*
 * Holds an object payload and a string label, exposed only through read-only properties.
 */
using System;
using Console = System.Console;
using Math = System.Math;

public class ValueHolder
{
  private object payload;
  private string label;

  public object Payload
  {
    get { return payload; }
  }

  public string Label
  {
    get { return label; }
  }
}
