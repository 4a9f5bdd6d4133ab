/*
 * Startable, stoppable service exposing a content availability flag and a ContentChangeEvent
 * notification.
 */
using SessionService;
using System;

namespace Discover.Ui.Services
{
    public interface iImportContentService : iService
    {
        event EventHandler ContentChangeEvent;

        bool ContentAvailable { get; set; }
    }
}
