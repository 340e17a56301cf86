/*
 * Defines event argument types and matching handler delegates for three notifications: a change in
 * a client's sync status, sync activity on a video file, and a scored task-analysis step.
 */
using System;
namespace QuadeVio.Catalyst.Shared.EventHandlers
{
    public class StudentSyncArgs : EventArgs
    {
        public Guid StudentCaseId { get; set; }
        public QuadeVio.Catalyst.Enums.SyncStatus Status { get; set; }
        public string ErrorCode { get; set; }

        /// <summary>
        /// ErrorCode isn't set here and stays null until it is assigned.
        /// </summary>
        public StudentSyncArgs(Guid studentCaseId, QuadeVio.Catalyst.Enums.SyncStatus status)
        {
            StudentCaseId = studentCaseId;
            Status = status;
        }
    }

    public delegate void StudentSyncEventHandler(object sender, StudentSyncArgs e);

    public class VideoSyncArgs : EventArgs
    {
        public VideoSyncArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; set; }
    }

    public delegate void VideoSyncActivityHandler(object sender, VideoSyncArgs e);

    public class TAStepScoredEventArgs : EventArgs
    {
        /// <summary>
        /// Score is nullable, so a step can be reported with no score as well as with true or
        /// false. PromptCode is optional in the same way.
        /// </summary>
        public bool? Score { get; set; }
        public string Abbreviation { get; set; }
        public Guid? PromptCode { get; set; }

        public TAStepScoredEventArgs(bool? score, string abbreviation, Guid? promptCode)
        {
            Score = score;
            Abbreviation = abbreviation;
            PromptCode = promptCode;
        }
    }

    public delegate void TAStepScoredEventHandler(object sender, TAStepScoredEventArgs e);
}
