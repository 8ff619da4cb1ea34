// Part of the stand-in for the WinForms syntax-editor library (namespaces ActiproSoftware.SyntaxEditor and
// ActiproSoftware.SyntaxEditor.Addons.DotNet(.Ast)). Written from the callers in src/, not from the real library.
// Semantic parsing: the process-wide parser service, AST interfaces, syntax errors and the .NET AST nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace ActiproSoftware.SyntaxEditor
{
    #region Parser service

    /// <summary>
    /// Receives the result of a semantic parse (a Document does).
    /// </summary>
    public interface ISemanticParseDataTarget
    {
        /// <summary>Called with the finished request (its SemanticParseData is the result).</summary>
        void NotifySemanticParseComplete(SemanticParserServiceRequest request);
    }

    /// <summary>
    /// One queued parse.
    /// </summary>
    public class SemanticParserServiceRequest
    {
        private readonly Func<object> m_parse;

        /// <summary>
        /// A request with its key, the target that receives the result and the parse to run.
        /// </summary>
        public SemanticParserServiceRequest(string parseHashKey, ISemanticParseDataTarget semanticParseDataTarget, Func<object> parse)
        {
            ParseHashKey = parseHashKey;
            SemanticParseDataTarget = semanticParseDataTarget;
            m_parse = parse;
        }

        /// <summary>The key of the request.</summary>
        public string ParseHashKey { get; }

        /// <summary>The target that will receive the result.</summary>
        public ISemanticParseDataTarget SemanticParseDataTarget { get; }

        /// <summary>The parse result, once run.</summary>
        public object SemanticParseData { get; private set; }

        internal void Run()
        {
            SemanticParseData = m_parse?.Invoke();
            SemanticParseDataTarget?.NotifySemanticParseComplete(this);
        }
    }

    /// <summary>
    /// The process-wide background parser: a queue worked off by one thread.
    /// </summary>
    public static class SemanticParserService
    {
        private static readonly object s_lock = new object();
        private static readonly List<SemanticParserServiceRequest> s_pending = new List<SemanticParserServiceRequest>();
        private static readonly AutoResetEvent s_signal = new AutoResetEvent(false);
        private static Thread s_thread;
        private static int s_generation;
        private static SemanticParserServiceRequest s_current;

        /// <summary>True while a parse is running or queued.</summary>
        public static bool IsBusy
        {
            get
            {
                lock (s_lock)
                {
                    return s_current != null || s_pending.Count > 0;
                }
            }
        }

        /// <summary>True when the service thread has been started.</summary>
        public static bool IsRunning
        {
            get
            {
                lock (s_lock)
                {
                    return s_thread != null;
                }
            }
        }

        /// <summary>The queued requests (a copy).</summary>
        public static SemanticParserServiceRequest[] GetPendingRequests
        {
            get
            {
                lock (s_lock)
                {
                    return s_pending.ToArray();
                }
            }
        }

        /// <summary>
        /// Queues a request, replacing a queued one with the same key; without a running service it runs at once.
        /// </summary>
        public static void Parse(SemanticParserServiceRequest request)
        {
            if (request == null)
            {
                return;
            }
            lock (s_lock)
            {
                if (s_thread != null)
                {
                    s_pending.RemoveAll(r => r.ParseHashKey == request.ParseHashKey);
                    s_pending.Add(request);
                    s_signal.Set();
                    return;
                }
            }
            request.Run();
        }

        /// <summary>Drops the queued requests with that key.</summary>
        public static void RemovePendingRequests(string parseHashKey)
        {
            lock (s_lock)
            {
                s_pending.RemoveAll(r => r.ParseHashKey == parseHashKey);
            }
        }

        /// <summary>Starts the parser thread (nothing happens when it runs already).</summary>
        public static void Start()
        {
            lock (s_lock)
            {
                if (s_thread != null)
                {
                    return;
                }
                int generation = ++s_generation;
                s_thread = new Thread(() => Work(generation)) { IsBackground = true, Name = "SemanticParserService" };
                s_thread.Start();
                if (s_pending.Count > 0)
                {
                    s_signal.Set();
                }
            }
        }

        /// <summary>Stops the parser thread; safe when it is not running. Queued requests stay queued.</summary>
        public static void Stop()
        {
            Thread thread;
            lock (s_lock)
            {
                thread = s_thread;
                if (thread == null)
                {
                    return;
                }
                s_generation++;
                s_thread = null;
                s_signal.Set();
            }
            if (thread != Thread.CurrentThread)
            {
                thread.Join(1000);
            }
            lock (s_lock)
            {
                s_current = null;
            }
        }

        private static void Work(int generation)
        {
            while (true)
            {
                SemanticParserServiceRequest request = null;
                lock (s_lock)
                {
                    if (generation != s_generation)
                    {
                        return;
                    }
                    if (s_pending.Count > 0)
                    {
                        request = s_pending[0];
                        s_pending.RemoveAt(0);
                        s_current = request;
                    }
                }
                if (request == null)
                {
                    s_signal.WaitOne(500);
                    continue;
                }
                try
                {
                    request.Run();
                }
                catch (Exception)
                {
                    // A failing parse leaves the target's old result; the service goes on.
                }
                lock (s_lock)
                {
                    if (s_current == request)
                    {
                        s_current = null;
                    }
                }
            }
        }
    }

    #endregion

    #region AST

    /// <summary>
    /// A node of a parse tree.
    /// </summary>
    public interface IAstNode
    {
        int ChildNodeCount { get; }
        IAstNodeList ChildNodes { get; }
        /// <summary>Null at the root.</summary>
        IAstNode ParentNode { get; }
        /// <summary>Label for an outline entry.</summary>
        string DisplayText { get; }
        /// <summary>Outline image index.</summary>
        int ImageIndex { get; }
    }

    /// <summary>
    /// A list of parse-tree nodes.
    /// </summary>
    public interface IAstNodeList : IEnumerable
    {
        int Count { get; }
        IAstNode this[int index] { get; }
    }

    /// <summary>
    /// A plain list of parse-tree nodes.
    /// </summary>
    public class AstNodeList : IAstNodeList
    {
        private readonly List<IAstNode> m_nodes = new List<IAstNode>();

        public int Count
        {
            get { return m_nodes.Count; }
        }

        public IAstNode this[int index]
        {
            get { return m_nodes[index]; }
        }

        public void Add(IAstNode node)
        {
            m_nodes.Add(node);
        }

        public void Clear()
        {
            m_nodes.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return m_nodes.GetEnumerator();
        }
    }

    /// <summary>
    /// The root of a parse: the tree plus its errors.
    /// </summary>
    public interface ICompilationUnit : IAstNode
    {
        /// <summary>The parse errors (SyntaxError objects).</summary>
        IList SyntaxErrors { get; }

        /// <summary>True if the code has embedded languages.</summary>
        bool HasLanguageTransitions { get; }
    }

    /// <summary>
    /// A parse error.
    /// </summary>
    public class SyntaxError
    {
        public SyntaxError(TextRange textRange, string message)
        {
            TextRange = textRange;
            Message = message ?? "";
        }

        /// <summary>Where the error is.</summary>
        public TextRange TextRange { get; }

        /// <summary>The error text.</summary>
        public string Message { get; }

        public override string ToString()
        {
            return Message;
        }
    }

    #endregion
}

namespace ActiproSoftware.SyntaxEditor.Addons.DotNet
{
    /// <summary>
    /// Base of the .NET languages whose parse trees use the nodes in the Ast namespace.
    /// </summary>
    public class DotNetSyntaxLanguage : SyntaxLanguage
    {
        public DotNetSyntaxLanguage(string key)
            : base(key)
        {
            LineCommentDelimiter = "//";
        }
    }
}

namespace ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast
{
    /// <summary>
    /// Kinds of .NET parse-tree nodes.
    /// </summary>
    public enum DotNetNodeType
    {
        CompilationUnit,
        ClassTypeMember,
        StructTypeMember,
        InterfaceTypeMember,
        EnumTypeMember,
        DelegateTypeMember,
        StandardModuleTypeMember,
        ExternAliasDirectiveSection,
        UsingDirectiveSection,
        UsingDirective,
        NamespaceBodyContent,
        FileNamespaceMember,
        NamespaceMember,
        ConstructorMember,
        MethodMember,
        FieldMember,
        TryStatement,
        CatchClause,
        LockStatement,
        ForEachStatement,
        DoStatement,
        WhileStatement,
        ForStatement,
        UsingStatement,
        FixedStatement,
        IfStatement,
        UnknownScopedCodeEntity,
    }

    /// <summary>
    /// A .NET parse-tree node.
    /// </summary>
    public class AstNode : IAstNode
    {
        private readonly AstNodeList m_children = new AstNodeList();

        public AstNode(DotNetNodeType nodeType, string displayText)
        {
            NodeType = nodeType;
            DisplayText = displayText ?? nodeType.ToString();
        }

        public DotNetNodeType NodeType { get; }
        public IAstNode ParentNode { get; private set; }
        public string DisplayText { get; set; }
        public int ImageIndex { get; set; }

        public int ChildNodeCount
        {
            get { return m_children.Count; }
        }

        public IAstNodeList ChildNodes
        {
            get { return m_children; }
        }

        /// <summary>Adds a child node.</summary>
        public void AddChild(AstNode child)
        {
            if (child != null)
            {
                child.ParentNode = this;
                m_children.Add(child);
            }
        }
    }

    /// <summary>
    /// A section of extern alias directives.
    /// </summary>
    public class ExternAliasDirectiveSection : AstNode
    {
        public ExternAliasDirectiveSection()
            : base(DotNetNodeType.ExternAliasDirectiveSection, "extern alias")
        {
        }

        public AstNodeList Directives { get; } = new AstNodeList();
    }

    /// <summary>
    /// A section of using directives.
    /// </summary>
    public class UsingDirectiveSection : AstNode
    {
        public UsingDirectiveSection()
            : base(DotNetNodeType.UsingDirectiveSection, "using")
        {
        }

        public AstNodeList Directives { get; } = new AstNodeList();
    }
}
