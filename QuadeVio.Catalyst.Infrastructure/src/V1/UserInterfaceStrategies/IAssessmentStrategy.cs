/*
 * UI hooks for an assessment screen: a timer check and a close handler shaped as event handlers,
 * view dismissal and setting the background image.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
   public interface IAssessmentStrategy
    {
        void CheckTimer(object sender, EventArgs eventArgs);
        void DismissView();
        void ClosePressed(object sender, System.EventArgs e);
        void SetBackgroundImage();
    }
}
