/*
 * Tokenizes a script, parses the tokens by recursive descent into a tree of nodes, and evaluates
 * that tree with reflection against the loaded assemblies. Names resolve lazily: a bare or dotted
 * name first becomes a type or a namespace marker. Member access, calls and enum lookups then turn
 * it into a value, and Unwrap is applied wherever a plain value is needed. A Context carries the
 * binding flags chosen from the options into every member lookup and call. Type names are indexed
 * once, on first use, into a static dictionary shared by all evaluations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Solmevio
{
    /// <summary>
    /// Evaluates short C#-like scripts from data files and the debug console, through reflection:
    ///   statements separated by ';' (the value of the last one is the result);
    ///   literals: 12, 12L, 1.5, 1.5f, "text" or 'text', true, false, null;
    ///   names: types by full or short name, static and instance fields, properties, methods,
    ///     enum members;
    ///   operators: ! - * / % + - &lt; &gt; &lt;= &gt;= == != &amp;&amp; || ( ).
    /// Example: "GameManager.Instance.GameDefs.GetInt(\"NumBooks\") &gt; 2 &amp;&amp; !Tutorial.IsRunning".
    /// </summary>
    public static class RenrenorEval
    {
        /// <summary>
        /// The options are bit flags and can be combined, e.g. ExceptionNullString | FullAccess.
        /// </summary>
        [Flags]
        public enum EVAL_OPTIONS
        {
            None = 0,
            /// <summary>
            /// A failed evaluation gives null instead of its error message as a string.
            /// </summary>
            ExceptionNullString = 1,
            /// <summary>
            /// Non-public members can be used too.
            /// </summary>
            FullAccess = 2,
        }

        public class EvalResult
        {
            protected object m_pOutput;
            /// <summary>
            /// EvalDebug fills this from a stopwatch around the whole Eval call, so it covers
            /// tokenizing, parsing, running and, on failure, logging.
            /// </summary>
            protected double m_dExecutionTime;

            public EvalResult(object pOutput, double dExecutionTime)
            {
                m_pOutput = pOutput;
                m_dExecutionTime = dExecutionTime;
            }

            public object GetOutput()
            {
                return m_pOutput;
            }

            /// <summary>
            /// Milliseconds taken to parse and run the script.
            /// </summary>
            public double GetExecutionTimeTotal()
            {
                return m_dExecutionTime;
            }
        }

        /// <summary>
        /// Runs the script and returns its value. When it fails, the error is logged and its
        /// message returned as a string, or null with ExceptionNullString.
        /// </summary>
        public static object Eval(string sCode, EVAL_OPTIONS eOptions = EVAL_OPTIONS.FullAccess)
        {
            try
            {
                // A null script is treated as empty; it parses to an empty sequence that evaluates
                // to null.
                Parser pParser = new Parser(sCode ?? string.Empty);
                Node pProgram = pParser.ParseProgram();
                // Unwrap turns a final type name into its Type and makes a leftover namespace path
                // an error; for example, "Foo.Bar" with no such type fails with "unknown name
                // Foo.Bar".
                return Unwrap(pProgram.Evaluate(new Context((eOptions & EVAL_OPTIONS.FullAccess) != 0)));
            }
            catch (Exception pException)
            {
                // Reflection wraps exceptions thrown by invoked methods in
                // TargetInvocationException. Peeling those layers off makes the reported message
                // the one the called code threw.
                while (pException is TargetInvocationException && pException.InnerException != null)
                {
                    pException = pException.InnerException;
                }
                if ((eOptions & EVAL_OPTIONS.ExceptionNullString) != 0)
                {
                    return null;
                }
                // Without ExceptionNullString, the result of a failed script is this string, which
                // starts with the prefix and the script text followed by the error message.
                string sMessage = "[RenrenorEval] " + sCode + ": " + pException.Message;
                UnityEngine.Debug.LogWarning(sMessage);
                return sMessage;
            }
        }

        public static EvalResult EvalDebug(string sCode, EVAL_OPTIONS eOptions = EVAL_OPTIONS.FullAccess)
        {
            // The stopwatch also covers the type indexing FindType does on its first use, so the
            // first evaluation can take noticeably longer.
            System.Diagnostics.Stopwatch pWatch = System.Diagnostics.Stopwatch.StartNew();
            object pOutput = Eval(sCode, eOptions);
            pWatch.Stop();
            return new EvalResult(pOutput, pWatch.Elapsed.TotalMilliseconds);
        }

        #region Names and values
        /// <summary>
        /// A name that is a type, used for static members.
        /// </summary>
        private class TypeRef
        {
            public Type m_pType;
            public TypeRef(Type pType) { m_pType = pType; }
        }

        /// <summary>
        /// The start of a dotted name that is not a type yet (a namespace).
        /// </summary>
        private class NamespaceRef
        {
            /// <summary>
            /// Holds the dotted path so far, e.g. "UnityEngine" and then "UnityEngine.UI";
            /// MemberNode extends it one segment at a time until it names a type.
            /// </summary>
            public string m_sPath;
            public NamespaceRef(string sPath) { m_sPath = sPath; }
        }

        private class Context
        {
            /// <summary>
            /// Public members are always visible, and non-public ones only with FullAccess; Static
            /// or Instance is added at each lookup.
            /// </summary>
            public BindingFlags m_eFlags;

            public Context(bool bFullAccess)
            {
                m_eFlags = BindingFlags.Public | (bFullAccess ? BindingFlags.NonPublic : 0);
            }
        }

        /// <summary>
        /// Applied before a value reaches an operator, an argument list or the final result. Member
        /// access and calls read the raw value so they can still see a TypeRef or a NamespaceRef.
        /// </summary>
        private static object Unwrap(object pValue)
        {
            if (pValue is TypeRef)
            {
                return ((TypeRef)pValue).m_pType;
            }
            if (pValue is NamespaceRef)
            {
                throw new Exception("unknown name " + ((NamespaceRef)pValue).m_sPath);
            }
            return pValue;
        }

        /// <summary>
        /// Null until the first FindType call fills it, and never rebuilt afterwards, so only
        /// assemblies loaded by that moment are indexed.
        /// </summary>
        private static Dictionary<string, Type> m_dTypes;

        /// <summary>
        /// The type with this full name, or this short name. Short names prefer the game's own
        /// types, then the engine's.
        /// </summary>
        private static Type FindType(string sName)
        {
            if (m_dTypes == null)
            {
                m_dTypes = new Dictionary<string, Type>();
                Assembly pOwn = typeof(RenrenorEval).Assembly;
                List<Assembly> lAssemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                lAssemblies.Remove(pOwn);
                // Rank 0 assemblies sort before framework ones (rank 1), and the own assembly is
                // then put first. Because the first type stored under a short name wins, "Random"
                // resolves to UnityEngine.Random rather than System.Random, unless the game
                // defines its own Random.
                lAssemblies.Sort((a, b) => EngineRank(a).CompareTo(EngineRank(b)));
                lAssemblies.Insert(0, pOwn);
                foreach (Assembly pAssembly in lAssemblies)
                {
                    foreach (Type pType in GetTypes(pAssembly))
                    {
                        // Nulls come from assemblies that failed to load fully. Nested types are
                        // skipped here and are reached through their outer type in MemberNode.
                        if (pType == null || pType.IsNested)
                        {
                            continue;
                        }
                        // Full names and short names share one dictionary, and the first type
                        // added under a key keeps it.
                        if (!m_dTypes.ContainsKey(pType.FullName))
                        {
                            m_dTypes[pType.FullName] = pType;
                        }
                        if (!m_dTypes.ContainsKey(pType.Name))
                        {
                            m_dTypes[pType.Name] = pType;
                        }
                    }
                }
            }

            Type pResult;
            if (m_dTypes.TryGetValue(sName, out pResult))
            {
                return pResult;
            }
            return null;
        }

        private static int EngineRank(Assembly pAssembly)
        {
            string sName = pAssembly.GetName().Name;
            // Names starting with System or Microsoft, plus mscorlib and netstandard, get rank 1
            // and lose short-name ties to engine and game types.
            return sName.StartsWith("System") || sName.StartsWith("Microsoft") || sName == "mscorlib" || sName == "netstandard" ? 1 : 0;
        }

        private static Type[] GetTypes(Assembly pAssembly)
        {
            try
            {
                return pAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException pException)
            {
                // For types that failed to load, Types holds null entries, which FindType skips.
                return pException.Types;
            }
        }
        #endregion

        #region Tokens
        private enum TokenKind { Number, Text, Name, Symbol, End }

        private class Token
        {
            public TokenKind m_eKind;
            public string m_sText;
            public Token(TokenKind eKind, string sText) { m_eKind = eKind; m_sText = sText; }
        }

        /// <summary>
        /// Scans the script once, left to right, into Number, Name, Text and Symbol tokens. It
        /// always appends an End token, which the parser's look-ahead relies on.
        /// </summary>
        private static List<Token> Tokenize(string sCode)
        {
            List<Token> lTokens = new List<Token>();
            int i = 0;
            while (i < sCode.Length)
            {
                char c = sCode[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < sCode.Length && char.IsDigit(sCode[i + 1])))
                {
                    // A number starts with a digit, or with a dot followed by a digit such as
                    // ".5". It then takes letters, digits and dots, so "1.5f", "12L" and "1e5"
                    // come out as single tokens that ParseNumber interprets.
                    int iStart = i;
                    while (i < sCode.Length && (char.IsLetterOrDigit(sCode[i]) || sCode[i] == '.'))
                    {
                        i++;
                    }
                    lTokens.Add(new Token(TokenKind.Number, sCode.Substring(iStart, i - iStart)));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int iStart = i;
                    // Names never contain dots; a dotted path becomes names separated by '.'
                    // symbols, and the parser rebuilds it.
                    while (i < sCode.Length && (char.IsLetterOrDigit(sCode[i]) || sCode[i] == '_'))
                    {
                        i++;
                    }
                    lTokens.Add(new Token(TokenKind.Name, sCode.Substring(iStart, i - iStart)));
                }
                else if (c == '"' || c == '\'')
                {
                    StringBuilder pText = new StringBuilder();
                    i++;
                    while (i < sCode.Length && sCode[i] != c)
                    {
                        // In escapes, \n and \t become newline and tab, and any other escaped
                        // character stands for itself, so \" gives " and \\ gives \.
                        if (sCode[i] == '\\' && i + 1 < sCode.Length)
                        {
                            i++;
                            char cEscaped = sCode[i];
                            pText.Append(cEscaped == 'n' ? '\n' : cEscaped == 't' ? '\t' : cEscaped);
                        }
                        else
                        {
                            pText.Append(sCode[i]);
                        }
                        i++;
                    }
                    // The loop ends only at a closing quote of the same kind, so "it's" inside
                    // double quotes is fine, but a missing closing quote fails here.
                    if (i >= sCode.Length)
                    {
                        throw new Exception("unterminated text");
                    }
                    i++;
                    lTokens.Add(new Token(TokenKind.Text, pText.ToString()));
                }
                else
                {
                    // Two-character operators are tried first, so "<=" is not read as '<' followed
                    // by '='. A lone '=' or '&' is in neither set and is rejected below.
                    string sPair = i + 1 < sCode.Length ? sCode.Substring(i, 2) : null;
                    if (sPair == "&&" || sPair == "||" || sPair == "==" || sPair == "!=" || sPair == "<=" || sPair == ">=")
                    {
                        lTokens.Add(new Token(TokenKind.Symbol, sPair));
                        i += 2;
                    }
                    else if ("+-*/%<>!().,;".IndexOf(c) >= 0)
                    {
                        lTokens.Add(new Token(TokenKind.Symbol, c.ToString()));
                        i++;
                    }
                    else
                    {
                        throw new Exception("unexpected '" + c + "'");
                    }
                }
            }
            lTokens.Add(new Token(TokenKind.End, string.Empty));
            return lTokens;
        }
        #endregion

        #region Parser
        private class Parser
        {
            private readonly List<Token> m_lTokens;
            private int m_iPosition;

            public Parser(string sCode)
            {
                m_lTokens = Tokenize(sCode);
            }

            /// <summary>
            /// The cursor never moves past End: each advance follows a check that the current token
            /// is a symbol, a name or a literal.
            /// </summary>
            private Token Current { get { return m_lTokens[m_iPosition]; } }

            private bool IsSymbol(string sSymbol, int iOffset = 0)
            {
                // The index is clamped to the last token (End), so looking past the end reads End
                // instead of throwing.
                int iIndex = Math.Min(m_iPosition + iOffset, m_lTokens.Count - 1);
                return m_lTokens[iIndex].m_eKind == TokenKind.Symbol && m_lTokens[iIndex].m_sText == sSymbol;
            }

            private bool Accept(string sSymbol)
            {
                if (IsSymbol(sSymbol))
                {
                    m_iPosition++;
                    return true;
                }
                return false;
            }

            private void Expect(string sSymbol)
            {
                if (!Accept(sSymbol))
                {
                    throw new Exception("expected '" + sSymbol + "' before '" + Current.m_sText + "'");
                }
            }

            private string ExpectName()
            {
                if (Current.m_eKind != TokenKind.Name)
                {
                    throw new Exception("expected a name before '" + Current.m_sText + "'");
                }
                // Returns the name and moves the cursor past it.
                return m_lTokens[m_iPosition++].m_sText;
            }

            public Node ParseProgram()
            {
                List<Node> lStatements = new List<Node>();
                // Extra semicolons such as ";;" are skipped and a trailing ';' is allowed. Between
                // two statements a ';' is required, so "a b" fails with "expected ';' before 'b'".
                while (Current.m_eKind != TokenKind.End)
                {
                    if (Accept(";"))
                    {
                        continue;
                    }
                    lStatements.Add(ParseExpression());
                    if (Current.m_eKind != TokenKind.End)
                    {
                        Expect(";");
                    }
                }
                return new SequenceNode(lStatements);
            }

            /// <summary>
            /// Precedence, from loosest to tightest: ||, then &amp;&amp;, then the LEVELS rows,
            /// then unary operators, then member access. So "a || b &amp;&amp; c" groups as a || (b
            /// &amp;&amp; c).
            /// </summary>
            private Node ParseExpression()
            {
                Node pLeft = ParseAnd();
                while (Accept("||"))
                {
                    pLeft = new LogicalNode(pLeft, ParseAnd(), false);
                }
                return pLeft;
            }

            private Node ParseAnd()
            {
                Node pLeft = ParseBinary(0);
                while (Accept("&&"))
                {
                    pLeft = new LogicalNode(pLeft, ParseBinary(0), true);
                }
                return pLeft;
            }

            /// <summary>
            /// Each row binds tighter than the row before it, and operators within a row are
            /// left-associative, so "8 - 3 - 2" is (8 - 3) - 2 = 3.
            /// </summary>
            private static readonly string[][] LEVELS =
            {
                new[] { "==", "!=" },
                new[] { "<", ">", "<=", ">=" },
                new[] { "+", "-" },
                new[] { "*", "/", "%" },
            };

            private Node ParseBinary(int iLevel)
            {
                if (iLevel >= LEVELS.Length)
                {
                    return ParseUnary();
                }
                // For "1 + 2 * 3", the '+' level first reads 1 from the '*' level, sees '+', and
                // reads its right side from the '*' level, which consumes 2 * 3. The result is 1 +
                // (2 * 3) = 7.
                Node pLeft = ParseBinary(iLevel + 1);
                while (true)
                {
                    string sOperator = null;
                    foreach (string sCandidate in LEVELS[iLevel])
                    {
                        if (IsSymbol(sCandidate))
                        {
                            sOperator = sCandidate;
                        }
                    }
                    if (sOperator == null)
                    {
                        return pLeft;
                    }
                    m_iPosition++;
                    pLeft = new BinaryNode(sOperator, pLeft, ParseBinary(iLevel + 1));
                }
            }

            private Node ParseUnary()
            {
                if (Accept("!"))
                {
                    // Unary operators nest right to left and bind tighter than binary ones, so
                    // "!!x" is !(!x) and "-2 * 3" is (-2) * 3.
                    return new UnaryNode("!", ParseUnary());
                }
                if (Accept("-"))
                {
                    return new UnaryNode("-", ParseUnary());
                }
                if (Accept("+"))
                {
                    // Unary plus returns the operand unchanged, without checking that it is a
                    // number.
                    return ParseUnary();
                }
                // Member access attaches to the primary before the unary operator applies, so
                // "-a.B" negates a.B and "(x).Y" reads Y of the parenthesized value.
                return ParsePostfix(ParsePrimary());
            }

            private Node ParsePrimary()
            {
                Token pToken = Current;
                switch (pToken.m_eKind)
                {
                    case TokenKind.Number:
                        m_iPosition++;
                        return new LiteralNode(ParseNumber(pToken.m_sText));
                    case TokenKind.Text:
                        m_iPosition++;
                        return new LiteralNode(pToken.m_sText);
                    case TokenKind.Name:
                        // true, false and null are reserved only as whole names. Any other name
                        // becomes a member or call with no target, which MemberNode resolves as a
                        // type or namespace.
                        switch (pToken.m_sText)
                        {
                            case "true": m_iPosition++; return new LiteralNode(true);
                            case "false": m_iPosition++; return new LiteralNode(false);
                            case "null": m_iPosition++; return new LiteralNode(null);
                        }
                        m_iPosition++;
                        // A bare name followed by '(' becomes a CallNode with no target, and that
                        // fails when evaluated.
                        return ParseCallOrName(null, pToken.m_sText);
                }
                if (Accept("("))
                {
                    Node pInner = ParseExpression();
                    Expect(")");
                    return pInner;
                }
                throw new Exception("unexpected '" + pToken.m_sText + "'");
            }

            private Node ParsePostfix(Node pNode)
            {
                while (Accept("."))
                {
                    pNode = ParseCallOrName(pNode, ExpectName());
                }
                return pNode;
            }

            /// <summary>
            /// A member name or a call of it.
            /// </summary>
            private Node ParseCallOrName(Node pTarget, string sName)
            {
                // Whitespace produces no tokens, so "a.B ()" is still a call.
                if (IsSymbol("("))
                {
                    return new CallNode(pTarget, sName, ParseArguments());
                }
                return new MemberNode(pTarget, sName);
            }

            private List<Node> ParseArguments()
            {
                List<Node> lArguments = new List<Node>();
                Expect("(");
                // "f()" passes no arguments; otherwise the arguments are comma-separated
                // expressions, and "f(1,)" fails at the ')'.
                if (!Accept(")"))
                {
                    do
                    {
                        lArguments.Add(ParseExpression());
                    }
                    while (Accept(","));
                    Expect(")");
                }
                return lArguments;
            }

            private static object ParseNumber(string sText)
            {
                // Suffixes are case-insensitive: "1.5F" is a float, "2d" a double, "12L" a long.
                // Without a suffix, a dot or an 'e' gives a double; otherwise the result is an int
                // if it fits and a long if not, e.g. "3000000000" is a long.
                string sLower = sText.ToLowerInvariant();
                CultureInfo pCulture = CultureInfo.InvariantCulture;
                if (sLower.EndsWith("f"))
                {
                    return float.Parse(sLower.TrimEnd('f'), pCulture);
                }
                if (sLower.EndsWith("d"))
                {
                    return double.Parse(sLower.TrimEnd('d'), pCulture);
                }
                if (sLower.EndsWith("l"))
                {
                    return long.Parse(sLower.TrimEnd('l'), pCulture);
                }
                if (sLower.Contains(".") || sLower.Contains("e"))
                {
                    return double.Parse(sLower, pCulture);
                }
                int iValue;
                if (int.TryParse(sLower, NumberStyles.Integer, pCulture, out iValue))
                {
                    return iValue;
                }
                return long.Parse(sLower, pCulture);
            }
        }
        #endregion

        #region Nodes
        private abstract class Node
        {
            /// <summary>
            /// Returns the raw value, which may still be a TypeRef or a NamespaceRef; callers
            /// needing a plain value apply Unwrap.
            /// </summary>
            public abstract object Evaluate(Context pContext);
        }

        private class SequenceNode : Node
        {
            private readonly List<Node> m_lStatements;
            public SequenceNode(List<Node> lStatements) { m_lStatements = lStatements; }

            public override object Evaluate(Context pContext)
            {
                // An empty program has no statements and evaluates to null.
                object pResult = null;
                foreach (Node pStatement in m_lStatements)
                {
                    pResult = pStatement.Evaluate(pContext);
                }
                return pResult;
            }
        }

        private class LiteralNode : Node
        {
            private readonly object m_pValue;
            public LiteralNode(object pValue) { m_pValue = pValue; }
            public override object Evaluate(Context pContext) { return m_pValue; }
        }

        private class MemberNode : Node
        {
            public readonly Node m_pTarget;
            public readonly string m_sName;
            public MemberNode(Node pTarget, string sName) { m_pTarget = pTarget; m_sName = sName; }

            public override object Evaluate(Context pContext)
            {
                if (m_pTarget == null)
                {
                    // A name with no target becomes a TypeRef if FindType knows it, e.g. "Mathf".
                    // Otherwise it starts a namespace path, which becomes an error only when
                    // unwrapped or used.
                    Type pType = FindType(m_sName);
                    return pType != null ? (object)new TypeRef(pType) : new NamespaceRef(m_sName);
                }

                object pOwner = m_pTarget.Evaluate(pContext);
                if (pOwner is NamespaceRef)
                {
                    // For "UnityEngine.Vector3.zero", "UnityEngine" is a NamespaceRef if no type
                    // has that name, "UnityEngine.Vector3" is then found by its full name, and
                    // zero is read as a static member.
                    string sPath = ((NamespaceRef)pOwner).m_sPath + "." + m_sName;
                    Type pType = FindType(sPath);
                    return pType != null ? (object)new TypeRef(pType) : new NamespaceRef(sPath);
                }
                if (pOwner is TypeRef)
                {
                    Type pType = ((TypeRef)pOwner).m_pType;
                    // On a type, enum members are tried first, then nested types, then static
                    // fields and properties.
                    if (pType.IsEnum && Enum.IsDefined(pType, m_sName))
                    {
                        return Enum.Parse(pType, m_sName);
                    }
                    // Nested types are found whether or not they are public, independent of
                    // FullAccess.
                    Type pNested = pType.GetNestedType(m_sName, BindingFlags.Public | BindingFlags.NonPublic);
                    if (pNested != null)
                    {
                        return new TypeRef(pNested);
                    }
                }
                // Any other owner goes to field or property lookup; a null or destroyed owner
                // throws through RequireObject.
                return GetMemberValue(pOwner, m_sName, pContext);
            }
        }

        private class CallNode : Node
        {
            private readonly Node m_pTarget;
            private readonly string m_sName;
            private readonly List<Node> m_lArguments;

            public CallNode(Node pTarget, string sName, List<Node> lArguments)
            {
                m_pTarget = pTarget;
                m_sName = sName;
                m_lArguments = lArguments;
            }

            public override object Evaluate(Context pContext)
            {
                if (m_pTarget == null)
                {
                    // Calls always need a target, since the language has no global functions.
                    throw new Exception("call of " + m_sName + " without an object or a type");
                }
                object pOwner = m_pTarget.Evaluate(pContext);
                if (pOwner is NamespaceRef)
                {
                    throw new Exception("unknown name " + ((NamespaceRef)pOwner).m_sPath);
                }

                // The owner is evaluated first, then the arguments from left to right, and only
                // then are the methods searched.
                object[] vArguments = EvaluateAll(m_lArguments, pContext);
                Type pType = pOwner is TypeRef ? ((TypeRef)pOwner).m_pType : RequireObject(pOwner, m_sName).GetType();
                BindingFlags eFlags = pContext.m_eFlags | (pOwner is TypeRef ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);

                List<MethodBase> lCandidates = new List<MethodBase>();
                for (Type pSearch = pType; pSearch != null; pSearch = pSearch.BaseType)
                {
                    // Walking BaseType with DeclaredOnly also reaches private methods declared in
                    // base classes, which GetMethods on the derived type does not return.
                    foreach (MethodInfo pMethod in pSearch.GetMethods(eFlags | BindingFlags.DeclaredOnly))
                    {
                        // Generic method definitions are skipped, since the language has no syntax
                        // for type arguments.
                        if (pMethod.Name == m_sName && !pMethod.IsGenericMethodDefinition)
                        {
                            lCandidates.Add(pMethod);
                        }
                    }
                }

                object[] vConverted;
                // An override and the base method it overrides can both be candidates. Ties keep
                // the first one found, the most derived, because SelectOverload replaces its pick
                // only on a strictly higher score.
                MethodBase pBest = SelectOverload(lCandidates, vArguments, out vConverted);
                if (pBest == null)
                {
                    throw new Exception("no method " + pType.Name + "." + m_sName + " takes these " + vArguments.Length + " arguments");
                }
                // For a TypeRef owner the target is null, which Invoke uses for static methods.
                return pBest.Invoke(InstanceOf(pOwner), vConverted);
            }
        }

        private class UnaryNode : Node
        {
            private readonly string m_sOperator;
            private readonly Node m_pOperand;
            public UnaryNode(string sOperator, Node pOperand) { m_sOperator = sOperator; m_pOperand = pOperand; }

            public override object Evaluate(Context pContext)
            {
                object pValue = Unwrap(m_pOperand.Evaluate(pContext));
                if (m_sOperator == "!")
                {
                    return !ToBool(pValue);
                }
                // Unary minus computes 0 - value, so it follows Arithmetic's types: "-2" is the
                // int -2, "-1.5f" is a float, and a non-number throws.
                return Arithmetic("-", 0, pValue);
            }
        }

        private class LogicalNode : Node
        {
            private readonly Node m_pLeft;
            private readonly Node m_pRight;
            private readonly bool m_bAnd;
            public LogicalNode(Node pLeft, Node pRight, bool bAnd) { m_pLeft = pLeft; m_pRight = pRight; m_bAnd = bAnd; }

            public override object Evaluate(Context pContext)
            {
                bool bLeft = ToBool(Unwrap(m_pLeft.Evaluate(pContext)));
                // Short-circuits: for && a false left side returns false without evaluating the
                // right, and for || a true left side returns true. Both sides must be bool, so "1
                // && true" throws.
                if (bLeft != m_bAnd)
                {
                    return bLeft;
                }
                return ToBool(Unwrap(m_pRight.Evaluate(pContext)));
            }
        }

        private class BinaryNode : Node
        {
            private readonly string m_sOperator;
            private readonly Node m_pLeft;
            private readonly Node m_pRight;
            public BinaryNode(string sOperator, Node pLeft, Node pRight) { m_sOperator = sOperator; m_pLeft = pLeft; m_pRight = pRight; }

            public override object Evaluate(Context pContext)
            {
                // Both sides are always evaluated, left first, before the operator is applied.
                object pLeft = Unwrap(m_pLeft.Evaluate(pContext));
                object pRight = Unwrap(m_pRight.Evaluate(pContext));
                switch (m_sOperator)
                {
                    case "==": return AreEqual(pLeft, pRight);
                    case "!=": return !AreEqual(pLeft, pRight);
                    case "<": return Compare(pLeft, pRight) < 0;
                    case ">": return Compare(pLeft, pRight) > 0;
                    case "<=": return Compare(pLeft, pRight) <= 0;
                    case ">=": return Compare(pLeft, pRight) >= 0;
                }
                return Arithmetic(m_sOperator, pLeft, pRight);
            }
        }
        #endregion

        #region Reflection helpers
        private static object[] EvaluateAll(List<Node> lNodes, Context pContext)
        {
            object[] vValues = new object[lNodes.Count];
            for (int i = 0; i < vValues.Length; i++)
            {
                vValues[i] = Unwrap(lNodes[i].Evaluate(pContext));
            }
            return vValues;
        }

        private static object RequireObject(object pOwner, string sMember)
        {
            // A destroyed UnityEngine.Object is not a null reference but compares equal to null
            // through the engine's overloaded ==. The cast makes this check use that operator, so
            // members of destroyed objects report null here.
            if (pOwner == null || (pOwner is UnityEngine.Object && (UnityEngine.Object)pOwner == null))
            {
                throw new NullReferenceException("null object before " + sMember);
            }
            return pOwner;
        }

        private static object InstanceOf(object pOwner)
        {
            // A null target is what reflection uses for static fields, properties and methods.
            return pOwner is TypeRef ? null : pOwner;
        }

        /// <summary>
        /// The field or property of that name: static on a type, on the instance otherwise,
        /// searched up the base classes.
        /// </summary>
        private static MemberInfo FindField(object pOwner, string sName, Context pContext)
        {
            Type pType = pOwner is TypeRef ? ((TypeRef)pOwner).m_pType : RequireObject(pOwner, sName).GetType();
            // Within each class, fields are tried before properties, and a class's own members
            // before its base's, so the most derived match wins.
            BindingFlags eFlags = pContext.m_eFlags | BindingFlags.DeclaredOnly | (pOwner is TypeRef ? BindingFlags.Static : BindingFlags.Instance);
            for (Type pSearch = pType; pSearch != null; pSearch = pSearch.BaseType)
            {
                FieldInfo pField = pSearch.GetField(sName, eFlags);
                if (pField != null)
                {
                    return pField;
                }
                PropertyInfo pProperty = pSearch.GetProperty(sName, eFlags);
                // Indexers are skipped, since a bare name cannot pass an index.
                if (pProperty != null && pProperty.GetIndexParameters().Length == 0)
                {
                    return pProperty;
                }
            }
            throw new Exception(pType.Name + " has no field or property " + sName);
        }

        private static object GetMemberValue(object pOwner, string sName, Context pContext)
        {
            MemberInfo pMember = FindField(pOwner, sName, pContext);
            if (pMember is FieldInfo)
            {
                return ((FieldInfo)pMember).GetValue(InstanceOf(pOwner));
            }
            // FindField only returns a field or a property, so this cast holds.
            return ((PropertyInfo)pMember).GetValue(InstanceOf(pOwner), null);
        }

        /// <summary>
        /// The overload whose parameters best take the arguments (same type beats a subclass beats
        /// a number conversion); omitted optional parameters get their defaults.
        /// </summary>
        private static MethodBase SelectOverload(List<MethodBase> lCandidates, object[] vArguments, out object[] vConverted)
        {
            MethodBase pBest = null;
            // Starting at -1 means a method must score 0 or more to be chosen; a parameterless
            // method called with no arguments scores 0.
            int iBestScore = -1;
            vConverted = null;
            foreach (MethodBase pMethod in lCandidates)
            {
                ParameterInfo[] vParameters = pMethod.GetParameters();
                // More arguments than parameters rules a method out. Params arrays are not
                // expanded, so a params method needs its array passed as a single argument.
                if (vArguments.Length > vParameters.Length)
                {
                    continue;
                }
                int iScore = 0;
                object[] vValues = new object[vParameters.Length];
                // Per argument, an exact type scores 3, an assignable type 2, and a numeric
                // conversion or a null 1. For example, with Foo(int) and Foo(long) called with 5,
                // the int overload scores 3 and the long one 1, so Foo(int) is chosen.
                for (int i = 0; i < vParameters.Length && iScore >= 0; i++)
                {
                    if (i >= vArguments.Length)
                    {
                        // Missing trailing arguments take the parameter's default value. A
                        // required parameter left unfilled sets the score to -1, which stops the
                        // loop and can never beat the starting best score.
                        if (!vParameters[i].IsOptional)
                        {
                            iScore = -1;
                        }
                        vValues[i] = vParameters[i].DefaultValue;
                        continue;
                    }
                    int iArgumentScore = ArgumentScore(vArguments[i], vParameters[i].ParameterType);
                    if (iArgumentScore < 0)
                    {
                        iScore = -1;
                        break;
                    }
                    iScore += iArgumentScore;
                    vValues[i] = ConvertTo(vArguments[i], vParameters[i].ParameterType);
                }
                // The comparison is strict, so among equal scores the earliest candidate stays
                // selected.
                if (iScore > iBestScore)
                {
                    iBestScore = iScore;
                    pBest = pMethod;
                    vConverted = vValues;
                }
            }
            return pBest;
        }

        private static int ArgumentScore(object pArgument, Type pParameter)
        {
            if (pArgument == null)
            {
                // A null fits any reference type or Nullable<T>, but no other value type.
                return !pParameter.IsValueType || System.Nullable.GetUnderlyingType(pParameter) != null ? 1 : -1;
            }
            if (pArgument.GetType() == pParameter)
            {
                return 3;
            }
            if (pParameter.IsInstanceOfType(pArgument))
            {
                return 2;
            }
            Type pTarget = System.Nullable.GetUnderlyingType(pParameter) ?? pParameter;
            // A number fits any numeric or enum parameter, even when narrowing. For example, 3.7
            // passed to an int parameter is converted by Convert.ChangeType, which rounds it to 4;
            // a value out of range throws.
            if (IsNumber(pArgument) && (IsNumericType(pTarget) || pTarget.IsEnum))
            {
                return 1;
            }
            return -1;
        }

        private static object ConvertTo(object pValue, Type pType)
        {
            if (pValue == null || pType.IsInstanceOfType(pValue))
            {
                return pValue;
            }
            Type pTarget = System.Nullable.GetUnderlyingType(pType) ?? pType;
            if (pTarget.IsEnum)
            {
                // Enums go through Int64, so a double 2.6 passed to an enum parameter becomes 3.
                return Enum.ToObject(pTarget, Convert.ToInt64(pValue));
            }
            return Convert.ChangeType(pValue, pTarget, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Operators
        private static bool IsNumericType(Type pType)
        {
            // This covers all integer and floating-point primitives. decimal is not primitive, so
            // it does not count as a number here.
            return pType.IsPrimitive && pType != typeof(bool) && pType != typeof(char) && pType != typeof(IntPtr) && pType != typeof(UIntPtr);
        }

        private static bool IsNumber(object pValue)
        {
            return pValue != null && IsNumericType(pValue.GetType());
        }

        private static bool ToBool(object pValue)
        {
            // Only bool values pass, with no truthiness, so "!0" throws.
            if (pValue is bool)
            {
                return (bool)pValue;
            }
            throw new Exception("expected true or false, got " + (pValue ?? "null"));
        }

        private static bool AreEqual(object pLeft, object pRight)
        {
            // Numbers compare by their double value, so 1 == 1.0f is true. An enum compares with a
            // number by its underlying value, but two enums fall through to Equals, since at least
            // one side must be a plain number.
            if ((IsNumber(pLeft) || pLeft is Enum) && (IsNumber(pRight) || pRight is Enum) && (IsNumber(pLeft) || IsNumber(pRight)))
            {
                return Convert.ToDouble(pLeft) == Convert.ToDouble(pRight);
            }
            if (pLeft == null || pRight == null)
            {
                object pOther = pLeft ?? pRight;
                // A null equals null and any destroyed UnityEngine.Object.
                return pOther == null || (pOther is UnityEngine.Object && (UnityEngine.Object)pOther == null);
            }
            // Other pairs use the left side's Equals, so "1" == 1 is false.
            return pLeft.Equals(pRight);
        }

        private static int Compare(object pLeft, object pRight)
        {
            // Enums and numbers compare by numeric value, and two strings compare ordinally, so
            // "B" < "a" is true. Any other pair throws.
            if ((IsNumber(pLeft) || pLeft is Enum) && (IsNumber(pRight) || pRight is Enum))
            {
                return Convert.ToDouble(pLeft).CompareTo(Convert.ToDouble(pRight));
            }
            if (pLeft is string && pRight is string)
            {
                return string.CompareOrdinal((string)pLeft, (string)pRight);
            }
            throw new Exception("cannot compare " + (pLeft ?? "null") + " with " + (pRight ?? "null"));
        }

        /// <summary>
        /// + - * / % with the C# result types: double over float over long over int. '+' with
        /// text on either side joins texts.
        /// </summary>
        private static object Arithmetic(string sOperator, object pLeft, object pRight)
        {
            if (sOperator == "+" && (pLeft is string || pRight is string))
            {
                // Texts are joined with the other side formatted in the invariant culture, so "x"
                // + 1.5 gives "x1.5", and null becomes empty text.
                return Convert.ToString(pLeft, CultureInfo.InvariantCulture) + Convert.ToString(pRight, CultureInfo.InvariantCulture);
            }
            if (!IsNumber(pLeft) || !IsNumber(pRight))
            {
                throw new Exception("cannot apply " + sOperator + " to " + (pLeft ?? "null") + " and " + (pRight ?? "null"));
            }

            // The floating path computes in double and narrows to float unless a double is
            // involved, so 1.5f + 2 gives the float 3.5. Dividing by zero here yields infinity or
            // NaN instead of throwing.
            if (pLeft is double || pRight is double || pLeft is float || pRight is float)
            {
                double a = Convert.ToDouble(pLeft), b = Convert.ToDouble(pRight), r;
                switch (sOperator)
                {
                    case "+": r = a + b; break;
                    case "-": r = a - b; break;
                    case "*": r = a * b; break;
                    case "/": r = a / b; break;
                    default: r = a % b; break;
                }
                if (pLeft is double || pRight is double)
                {
                    return r;
                }
                return (float)r;
            }

            // The integer path computes in long and narrows to int unless either side was a long.
            // So 7 / 2 is the int 3, byte plus byte gives an int, and an integer division by zero
            // throws.
            long x = Convert.ToInt64(pLeft), y = Convert.ToInt64(pRight), z;
            switch (sOperator)
            {
                case "+": z = x + y; break;
                case "-": z = x - y; break;
                case "*": z = x * y; break;
                case "/": z = x / y; break;
                default: z = x % y; break;
            }
            if (pLeft is long || pRight is long)
            {
                return z;
            }
            return (int)z;
        }
        #endregion
    }
}
