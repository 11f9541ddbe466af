/*
 * Tap states used by TouchManager: no pending tap, or one tap waiting for a second.
 */
using System;
using UnityEngine;

namespace Welnora.Core.InputControl
{
    public enum TouchState {
        None,
        Single
    }
}
