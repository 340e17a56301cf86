/*
 * Declares an empty marker attribute that carries no data or behaviour of its own.
 */
using System;

namespace QuadeVio.Catalyst.Attributes
{
    public class DontOverwriteFromServerAttribute : Attribute
    {
    }
}
