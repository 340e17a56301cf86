/*
 * Defines one creation command and three subclasses that add nothing but their type, so they share
 * its fields, id generation and validation.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class CreateBehavior : BaseCommand, ICommand
    {

        public Guid StudentCaseId { get; private set; }
        public Guid Id { get; private set; }
        public string Name { get; set; }

        /// <summary>
        /// Only Name is checked; StudentCaseId may be empty.
        /// </summary>
        public void Validate()
        {
            ValidateString(Name);
        }
        /// <summary>
        /// Leaves Name null, so it must be set through the public setter before Validate is called,
        /// or Validate throws.
        /// </summary>
        public CreateBehavior(Guid studentCaseId)
        {
            StudentCaseId = studentCaseId;
            // Each instance gets a fresh id, so two commands with the same name and case still
            // differ.
            Id = Guid.NewGuid();
        }
        public CreateBehavior(string name, Guid studentCaseId)
        {
            Name = name;
            StudentCaseId = studentCaseId;
            Id = Guid.NewGuid();
        }
    }

    public class CreateAntecedent : CreateBehavior
    {
        public CreateAntecedent(string name, Guid studentCaseId) : base(name, studentCaseId){ }
        public CreateAntecedent(Guid studentCaseId) : base(studentCaseId) { }
    }
    public class CreateConsequence : CreateBehavior
    {
        public CreateConsequence(string name, Guid studentCaseId) : base(name, studentCaseId) { }
        public CreateConsequence(Guid studentCaseId) : base(studentCaseId) { }
    }

    public class CreateLocation : CreateBehavior
    {
        public CreateLocation(string name, Guid studentCaseId) : base(name, studentCaseId) { }
        public CreateLocation(Guid studentCaseId) : base(studentCaseId) { }
    }
}
