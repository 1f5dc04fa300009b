/*
 * Two distinct object instances that act as sentinel values, told apart only by reference
 * identity.
 */
using System;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly System.Object JumpToUnity = new System.Object();
        public static readonly System.Object JumpBack = new System.Object();
    }
}
