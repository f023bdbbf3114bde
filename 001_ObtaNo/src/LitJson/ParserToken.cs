namespace LitJson
{
    // The LitJson package keeps its ParserToken internal; JsonException here only formats one.
    internal enum ParserToken
    {
    }
}
