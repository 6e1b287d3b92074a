/// <summary>
/// Internal bit states: HasSymbol is 1, HasMatch 2, and HasSymbolAndMatch 3, which equals 1 | 2.
/// </summary>
internal enum MatchState
{
    HasSymbol = 1,
    HasMatch,
    HasSymbolAndMatch
}
