/*
 * A versioned state table with its description, update notes and phases.
 */
using System;
using System.Collections.Generic;

namespace Zenmebex.API.DataTransferObjects
{
    public class StateTableDto
    {
        public StateTableDto()
        {
            // Starts as an empty list, so Phases is not null unless reassigned.
            Phases = new List<PhaseDto>();
        }
        public int StateTableId { get; set; }
        public int Version { get; set; }
        public string StateTableName { get; set; }
        public string Description { get; set; }
        public string UpdateNotes { get; set; }
        public ICollection<PhaseDto> Phases { get; set; }
    }
}
