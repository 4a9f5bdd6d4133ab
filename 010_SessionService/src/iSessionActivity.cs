/*
 * Contract for an activity whose focus and completion the session service drives; Completed
 * reports finishing.
 */
using System;

namespace SessionService
{
    public interface iSessionActivity
    {
        event EventHandler Completed;
        void Focus();
        void Unfocus();
        void Complete();

        bool IsFocused { get; }
        bool IsCompleted { get; }
        bool HasTimer { get; }
    }
}
