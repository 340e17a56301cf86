/*
 * Manages form definitions across both stores. GetForms, Create, Update and Delete(Guid) work on
 * the Forms table through AppSingleton.Repository. GetById, AddSecurityGroups, RealmCount,
 * Delete(Forms) and Save use Realm objects opened with the configuration read in the constructor.
 * Security groups take two shapes: the table row holds a single SecurityGroupsWithAccess value,
 * while the Realm object holds a SecurityGroups list that AddSecurityGroups appends to. Only the
 * Realm methods catch and log exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain.FormBuilder;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class FormsRepository
    {
        private RealmConfiguration config;
        public FormsRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public IList<QuadeVio.Catalyst.Domain.FormBuilder.Forms> GetForms(Guid organizationId)
        {
            // Returns only forms that are neither deleted nor unpublished, sorted by Name. A row
            // with IsDeleted = 1 or IsPublished = 0 stays in the table but is left out here.
            return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.FormBuilder.Forms>(
                   $"select * from Forms where OrganizationId = ? AND IsDeleted = 0 AND IsPublished = 1 order by Name", false,
                   organizationId);
        }

        public void Delete(Guid formId)
        {
            // Removes the row by FormId, with no exception handling.
            string query = $"delete from  Forms  where FormId = ?";
            AppSingleton.Repository.BatchQuery(query, formId);
        }
        public Forms GetById(string formId)
        {
            try
            {
                // Null when no form has this primary key. The open instance keeps the returned
                // live object usable.
                var form = Realm.GetInstance(config).Find<Forms>(formId);
                return form;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving form");
            }
            return null;
        }

        public void AddSecurityGroups(List<string> groups, string formId)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // The form is found on the same instance that performs the write, because a
                    // managed object can only be changed through its own realm inside a write
                    // transaction.
                    var form = db.Find<Forms>(formId);
                    // A missing form or an empty list does nothing, so no empty transaction is
                    // opened. A null list throws here and is caught below.
                    if (form != null && groups.Count > 0)
                    {
                        db.Write(() =>
                        {
                            // All groups are appended in one transaction. Nothing checks for
                            // strings already in the list, so repeating a group stores it again.
                            foreach (var g in groups)
                            {
                                form.SecurityGroups.Add(g);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error adding form security groups");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // Counts every Realm form. A logged failure returns 0 instead.
                    return db.All<Forms>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting forms count");
            }
            return 0;
        }

        public void Delete(Forms forms)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                                    {
                                        // Removal in a write transaction. Exceptions are logged
                                        // and swallowed.
                                        db.Remove(forms);
                                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing forms");
            }
        }
        public void Create(QuadeVio.Catalyst.Domain.FormBuilder.Forms form)
        {
            // Seven columns and seven arguments in matching order. SecurityGroupsWithAccess is
            // written as the single value the domain object holds.
            string query = $"INSERT INTO Forms(FormId, OrganizationId , Name, DateLastUpdated, IsDeleted, IsPublished, SecurityGroupsWithAccess)VALUES(?, ?, ?, ?, ?, ?, ?)";
            AppSingleton.Repository.BatchQuery(query, form.FormId, form.OrganizationId, form.Name, form.DateLastUpdated, form.IsDeleted, form.IsPublished, form.SecurityGroupsWithAccess);
        }

        public void Update(QuadeVio.Catalyst.Domain.FormBuilder.Forms form)
        {
            // OrganizationId is not in the SET list, so it keeps its value from Create. FormId
            // goes last to bind the WHERE placeholder.
            string query = $"UPDATE Forms set Name = ?,DateLastUpdated = ?,  IsDeleted = ?,  IsPublished = ?,SecurityGroupsWithAccess = ? WHERE FormId = ?";
            AppSingleton.Repository.BatchQuery(query, form.Name, form.DateLastUpdated, form.IsDeleted, form.IsPublished, form.SecurityGroupsWithAccess, form.FormId);
        }

        public void Save(Forms form)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                     {
                         // Inserts the form, or replaces the stored one with the same primary key.
                         db.Add(form, update: true);
                     });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving form");
            }
        }
    }
}
