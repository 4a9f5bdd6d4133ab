/*
 * Registration activity that reports each card swipe as a string through CardSwiped.
 */
using System;

namespace SessionService
{
    public interface iSVCRegistrationActivity : iSessionActivity
    {
        event EventHandler<string> CardSwiped;
    }
}
