/*
 * Decides which of an organization's forms a user may open. GetAccessibleForms loads the
 * organization's forms and drops the form used by the organization's SOAP note template. It then
 * returns them all for privileged users, or filters them with IsFormInGroup against the user's
 * comma-separated security group ids.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class FormSecurityService : IFormSecurityService
    {
        private IUnitOfWork unitOfWork;

        public FormSecurityService(IUnitOfWork unitOfWork)
        {
            this.unitOfWork = unitOfWork;
        }

   
        /// <summary>
        /// Guid.Parse throws FormatException for any group entry that is not a GUID, and nothing
        /// here catches it. A user with no groups gets an empty list, even for forms that
        /// IsFormInGroup would open to everyone.
        /// </summary>
        public IEnumerable<Forms> GetAccessibleForms(User user, Guid organizationId)
        {
            var FormsWithAccess = new List<Forms>();

            IList<Forms> OrganizationForms = unitOfWork.FormsRepository.GetForms(organizationId);           
            var sOAPNoteTemplate = unitOfWork.SoapNoteTemplateRepository.GetSQLOrganizationTemplate(organizationId);

			if (sOAPNoteTemplate != null)
            {
                OrganizationForms = OrganizationForms.Where(x => x.FormId != sOAPNoteTemplate.FormId).ToList();

			}

            string securityGroups = user.AssignedSecurityGroups;

            if (OrganizationForms.Any() == false)
            {
                return FormsWithAccess;
            }

            // CanViewAllForms is a nullable bool; null counts as false.
            if (user.IsCompassAdmin || (user.CanViewAllForms != null && user.CanViewAllForms == true) )
            {
                return OrganizationForms;
            }

            if (!string.IsNullOrEmpty(securityGroups))
            {
                var userGroups = securityGroups.Split(',').Select(userGroupValue => Guid.Parse(userGroupValue.Trim())).ToArray();

                foreach (var form in OrganizationForms)
                {
                    if (IsFormInGroup(userGroups, form))
                    {
                        FormsWithAccess.Add(form);
                    }
                }
            }

            return FormsWithAccess;
        }

        /// <summary>
        /// A form with no access list is open to every caller. Otherwise each group GUID is
        /// searched for as a case-insensitive substring of the form's list text, so the separator
        /// used in that list does not matter.
        /// </summary>
        public bool IsFormInGroup(Guid[] groups, Forms form)
        {
            if (string.IsNullOrEmpty(form.SecurityGroupsWithAccess))
            {
                return true;
            }

            foreach (var group in groups)
            {
                if (form.SecurityGroupsWithAccess.ToUpper().Contains(group.ToString().ToUpper()))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
