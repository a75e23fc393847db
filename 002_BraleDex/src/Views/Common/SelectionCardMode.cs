/*
 * Display modes for SelectionCardView; Unknown is the zero default.
 */
using System;

namespace BraleDex.Views.Common
{
    public enum SelectionCardMode
    {
        Unknown,
        Single,
        Multiple,
        Range
    }
}
