/*
 * One phase of a state table: id, type, name, version number, a definition string, description and
 * update notes.
 */
using System;

namespace Zenmebex.API.DataTransferObjects
{
	public class PhaseDto
	{
        public int PhaseId { get; set; }
        public string PhaseType { get; set; }
        public string PhaseName { get; set; }
        public int Version { get; set; }
        public string Definition { get; set; }
        public string Description { get; set; }
        public string UpdateNotes { get; set; }
    }
}
