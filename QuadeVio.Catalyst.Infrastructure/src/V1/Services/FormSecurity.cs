/*
 * Works out which forms a user may open. GetAccessibleForms loads every form, drops the
 * organization's SOAP note template form, and then gives everything to admins and view-all users.
 * For anyone else it keeps only the forms that IsFormInGroup matches against the user's
 * comma-separated security group ids.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.V1.Services
{
    public class FormSecurity
    {
        public static IEnumerable<Forms> GetAccessibleForms(User user)
        {
            var allowedForms = new List<Forms>();
            var forms = AppSingleton.Repository.GetForms();
            var organization = AppSingleton.Repository.GetOrganization();
            var organizationId = organization.OrganizationId;
            var soapNoteTemplates = AppSingleton.Repository.GetSoapNoteTemplate(organizationId);

            if (soapNoteTemplates != null)
            {
                // The template form is removed before any other rule, so even admins never get it
                // back.
                forms = forms.Where(x => x.FormId != soapNoteTemplates.FormId).ToList();
            }

            var userSecurityGroups = user.AssignedSecurityGroups;

            // An empty list here is a new empty list, not the repository's.
            if (!forms.Any())
                return allowedForms;

            // A null CanViewAllForms counts as false.
            if (user.IsCompassAdmin || (user.CanViewAllForms.HasValue && user.CanViewAllForms.Value))
                return forms;

            // A user with no groups gets nothing, not even forms that are open to all, because the
            // loop never runs.
            if (!string.IsNullOrEmpty(userSecurityGroups))
            {
                // Guid.Parse throws on any entry that is not a GUID, including the empty entry
                // left by "a,,b" or a trailing comma.
                var userGroups = userSecurityGroups.Split(',').Select(userGroupValue => Guid.Parse(userGroupValue.Trim())).ToArray();

                foreach (var form in forms)
                {
                    if (IsFormInGroup(userGroups, form))
                    {
                        allowedForms.Add(form);
                    }
                }
            }
            return allowedForms;
        }

        public static bool IsFormInGroup(Guid[] groups, Forms form)
        {
            var formGroups = form.SecurityGroupsWithAccess;
            // A form with no access list is open to every group.
            if(string.IsNullOrEmpty(formGroups))
            {
                return true;
            }

            foreach (var groupId in groups)
            {
                // This is a case-insensitive substring test on the GUID text, so a stored list
                // such as "{ABC…},{DEF…}" still matches without exact tokenising.
                if (formGroups.ToUpper().Contains(groupId.ToString().ToUpper()))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
