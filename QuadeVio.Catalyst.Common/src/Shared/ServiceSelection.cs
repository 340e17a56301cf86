/*
 * Pairs a selection's Guid with a description, and optionally with a control number.
 */
using System;
namespace QuadeVio.Catalyst.Shared
{

    public class ServiceSelection
    {
        /// <summary>
        /// ControlNumber keeps its default of zero when this constructor is used.
        /// </summary>
        public ServiceSelection(Guid selectionId, string description)
        {
            SelectionId = selectionId;
            Description = description;
        }

        public ServiceSelection(Guid selectionId, int controlNumber, string description)
        {
            SelectionId = selectionId;
            ControlNumber = controlNumber;
            Description = description;
        }

        public Guid SelectionId { get; set; }
        public int ControlNumber { get; set; }
        public string Description { get; set; }
    }
}
