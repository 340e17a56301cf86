/*
 * Decides form access: lists the forms a user can reach within an organization, and checks a form
 * against given group ids.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IFormSecurityService
    {
        IEnumerable<Forms> GetAccessibleForms(User user, Guid organizationId);
        bool IsFormInGroup(Guid[] groups, Forms form);
    }
}
