/*
 * Lists how items rotate: random, semi-random or ordered, numbered 0 to 2.
 */
using System;

namespace QuadeVio.Catalyst.Mobile.Common
{
    public enum RotationMethod
    {
        Random = 0,
        SemiRandom = 1,
        Ordered = 2
    }
}
