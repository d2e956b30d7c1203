using Poker.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Diagnostics.Tracing;
using System.Linq.Expressions;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;

namespace Poker.UniversalSolver
{
    /// <summary>
    /// Equality compares Stacks by array reference, not element contents; StraddleType defaults to
    /// None.
    /// </summary>
    public record PreflopSimFileInfo(int Pot, int[] Stacks, int BigBlind, int SmallBlind, int Ante, float Rake, int RakeCap, StraddleType StraddleType = StraddleType.None);
}
