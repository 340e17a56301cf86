using Realms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.RealmDomain
{
    /// <summary>
    /// POCO Realm class representing the SyncingQueue table and it's helper methods
    /// </summary>
    public class SyncingQueue : RealmObject
    {
        /// <summary>
        /// The unique identifier for the associated StudentCase
        /// </summary>
        [PrimaryKey]
        public string StudentCaseId { get; protected internal set; }

        /// <summary>
        /// A collection of User Ids for the users assigned to this StudentCase
        /// </summary>
        public IList<string> AssignedUsers { get; }

        /// <summary>
        /// The date/time the record syncronized (updates to the server)
        /// </summary>
        public DateTimeOffset Timestamp { get; protected internal set; }

        /// <summary>
        /// The date/time the last modification occured to the student and it's child tables whether it is client or server side.
        /// Used for data integrity and watching for conflicts
        /// </summary>
        public DateTimeOffset LastUpdateDate { get; protected internal set; }

        /// <summary>
        /// The organization the student and it's children belong to
        /// </summary>
        public string OrganizationId { get; protected internal set; }

        /// <summary>
        /// The state of syncronization (Pending, Queued, Syncing, Error, Complete)
        /// </summary>
        public int State { get; protected internal set; }

        /// <summary>
        /// Determine if this StudentCase has been selected for offline use
        /// </summary>
        public bool Selected { get; protected internal set; }

        /// <summary>
        /// Error message associated with a record
        /// </summary>
        public string ErrorMessage { get; protected internal set; }

        /// <summary>
        /// Determine if the student and it's children are currently stored on the device
        /// </summary>
        public bool OnDevice { get; protected internal set; }

        /// <summary>
        /// Determines if the student's removal process begun (unselecting it for syncing)
        /// Allows for us to resume the remove process in the event a sync starts while the removal process is still going (and then the app crashes/closes)....
        /// </summary>
        public bool RemovalProcessing { get; protected internal set; }

        /// <summary>
        /// constructor method
        /// </summary>
        /// <param name="studentCaseId">The student's case Id</param>
        /// <param name="userId">The user kicking off the selection process</param>
        /// <param name="organizationId">The organization the student it assigned to</param>
        public SyncingQueue(Guid studentCaseId, Guid userId, Guid organizationId)
        {
            this.StudentCaseId = studentCaseId.ToString();
            this.OrganizationId = organizationId.ToString();
            this.Timestamp = DateTime.Now;
            this.State = (int)SyncState.Pending;
            this.Selected = false;
            this.RemovalProcessing = false;
            this.LastUpdateDate = DateTimeOffset.Now;
            this.AssignedUsers = new List<string>();
            this.AddUser(userId);
        }

        /// <summary>
        /// Realm empty constructor
        /// </summary>
        [Preserve]
        public SyncingQueue() { }

        /// <summary>
        /// Toggles the selection of the student between being selected (selected for offline use) or unselected (remove / delete from device)
        /// </summary>
        public void ToggleSelection()
        {
            this.Selected = !this.Selected;
            this.LastUpdateDate = DateTime.Now;
            if (!this.Selected)
            {
                this.RemovalProcessing = true;
                this.State = (int)SyncState.Pending;
                this.OnDevice = false;
            }
            else
            {
                this.RemovalProcessing = false;
                this.QueueSyncing();
            }
        }

        /// <summary>
        /// Call this to manually update the LastUpdateDate on which the record and it's children were also updated to prevent deletion off the device without being downloaded again
        /// </summary>
        public void UpdateSyncDate()
        {
            this.LastUpdateDate = DateTime.Now;
        }

        /// <summary>
        /// Add a user Id to the list and make sure it doesn't exist already
        /// </summary>
        /// <param name="userId">The user's Id</param>
        public void AddUser(Guid userId)
        {
            var assignedUser = userId.ToString();
            var existingUser = this.AssignedUsers.Any(x => x == assignedUser);
            if (!existingUser)
            {
                this.AssignedUsers.Add(assignedUser);
            }
        }

        /// <summary>
        /// Remove a user Id from the list
        /// </summary>
        /// <param name="userId"></param>
        public void RemoveUser(Guid userId)
        {
            var assignedUser = userId.ToString();
            var existingUser = this.AssignedUsers.Any(x => x == assignedUser);
            if (existingUser)
            {
                this.AssignedUsers.Remove(assignedUser);
            }
        }

        /// <summary>
        /// Helper method to make it easy to Add a Student for syncing
        /// </summary>
        public void AddStudent()
        {
            this.Selected = true;
            this.LastUpdateDate = DateTime.Now;
            this.RemovalProcessing = false;
            this.QueueSyncing();
        }

        /// <summary>
        /// Helper method to make it easy to Remove a Student
        /// </summary>
        public void RemoveStudent()
        {
            this.Selected = false;
            this.LastUpdateDate = DateTime.Now;
            this.State = (int)SyncState.Pending;
            this.OnDevice = false;
            this.RemovalProcessing = true;
        }

        #region Status Helpers

        /// <summary>
        /// Helper method to set the state to Queued
        /// </summary>
        public void QueueSyncing()
        {
            this.State = (int)SyncState.Queued;            
        }

        /// <summary>
        /// Helper method to set the state to Syncing
        /// </summary>
        public void StartSyncing()
        {
            this.State = (int)SyncState.Syncing;
        }

        /// <summary>
        /// Helper method to set the state to Complete
        /// </summary>
        public void CompleteSyncing()
        {
            //validate that the record didn't just get Unselected
            //This single SyncingQueue update will end either state
            if (this.RemovalProcessing)
            {
                //let it finish the process
                this.OnDevice = false;
                this.Selected = false;
                this.RemovalProcessing = false;
                this.State = (int)SyncState.Pending;
            }
            else
            {
                //we won't reset the State if they want to ignore this Error..
                if (this.State == (int)SyncState.Error)
                    return;

                this.State = (int)SyncState.Complete;
                if (!this.OnDevice)//just set it true here and do anything else (i.e. Last Update Date) on the actual process since we cannot update the real records via a helper method on this table.
                    this.OnDevice = true;

                this.Selected = true;
                this.LastUpdateDate = DateTimeOffset.Now; //since the child tables/records were updated to match the SyncingQueue timestamp then we will update this to ensure all tables are synced. We can leave the timestamp since this record did actually update server side as well
            }
        }

        /// <summary>
        /// Helper method to set the state to Error
        /// </summary>
        /// <param name="errorMessage">The 'reason/description' we could not sync this student</param>
        public void ErrorSyncing(string errorMessage)
        {
            this.ErrorMessage = errorMessage;
            this.State = (int)SyncState.Error;
        }
        #endregion
    }
}
