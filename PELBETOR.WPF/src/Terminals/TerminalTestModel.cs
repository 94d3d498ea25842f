/*
 * One row of terminal test output: a status word and its message text.
 */
using System;

namespace PELBETOR.WPF.Controls.Terminals
{
    public class TerminalTestModel
    {
        public String StatusCode { get; set; }
        public String Description { get; set; }

        public TerminalTestModel()
        {
        }
    }
}
