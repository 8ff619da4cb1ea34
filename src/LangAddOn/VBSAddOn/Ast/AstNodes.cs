using System.Collections;
using ActiproSoftware.SyntaxEditor;

namespace LangAddOn.VBSAddOn.Ast
{
    /// <summary>
    /// A node of the VBScript parse tree: its kind, its text range and its children.
    /// </summary>
    public class AstNode : IAstNode
    {
        private readonly AstNodeList m_ChildNodes = new AstNodeList();

        public AstNode(VBSNodeType nodeType, TextRange textRange)
        {
            NodeType = nodeType;
            TextRange = textRange;
        }

        public VBSNodeType NodeType { get; private set; }

        public TextRange TextRange { get; set; }

        public IAstNode ParentNode { get; private set; }

        public int ChildNodeCount
        {
            get { return m_ChildNodes.Count; }
        }

        public IAstNodeList ChildNodes
        {
            get { return m_ChildNodes; }
        }

        public virtual string DisplayText
        {
            get { return NodeType.ToString(); }
        }

        public virtual int ImageIndex
        {
            get { return 0; }
        }

        public void AddChild(AstNode node)
        {
            node.ParentNode = this;
            m_ChildNodes.Add(node);
        }
    }

    /// <summary>
    /// A node that only marks a text range, such as the place of an error.
    /// </summary>
    public class VBSAstNode : AstNode
    {
        public VBSAstNode(TextRange textRange)
            : base(VBSNodeType.Range, textRange)
        {
        }
    }

    /// <summary>
    /// A name as written in the code.
    /// </summary>
    public class Identifier : AstNode
    {
        public Identifier(string text, TextRange textRange)
            : base(VBSNodeType.Identifier, textRange)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string DisplayText
        {
            get { return Text; }
        }
    }

    /// <summary>
    /// A syntax error of a VBScript parse.
    /// </summary>
    public class VBSSyntaxError : SyntaxError
    {
        public VBSSyntaxError(TextRange textRange, string message)
            : base(textRange, message)
        {
        }
    }

    /// <summary>
    /// A script include directive: the included name and its optional scope.
    /// </summary>
    public class VBSScriptIncludeDirective : AstNode
    {
        public VBSScriptIncludeDirective(Identifier namespaceName, Identifier scope, TextRange textRange)
            : base(VBSNodeType.ScriptIncludeDirective, textRange)
        {
            NamespaceName = namespaceName;
            Scope = scope;
        }

        public Identifier NamespaceName { get; private set; }

        /// <summary>
        /// Null when the directive names no scope.
        /// </summary>
        public Identifier Scope { get; private set; }

        public override string DisplayText
        {
            get { return Scope == null ? NamespaceName.Text : NamespaceName.Text + "," + Scope.Text; }
        }
    }

    /// <summary>
    /// The script include directives of a script.
    /// </summary>
    public class VBSScriptIncludeDirectiveSection : AstNode
    {
        public VBSScriptIncludeDirectiveSection(TextRange textRange)
            : base(VBSNodeType.ScriptIncludeDirectiveSection, textRange)
        {
        }

        public IAstNodeList Directives
        {
            get { return ChildNodes; }
        }
    }

    /// <summary>
    /// The root of a VBScript parse: the script's members, its include directives and its errors.
    /// </summary>
    public class VBSCompilationUnit : AstNode, ICompilationUnit
    {
        private readonly ArrayList m_SyntaxErrors = new ArrayList();

        public VBSCompilationUnit(TextRange textRange)
            : base(VBSNodeType.CompilationUnit, textRange)
        {
            ScriptIncludeDirective = new VBSScriptIncludeDirectiveSection(textRange);
        }

        public IList SyntaxErrors
        {
            get { return m_SyntaxErrors; }
        }

        public bool HasErrors
        {
            get { return m_SyntaxErrors.Count > 0; }
        }

        /// <summary>
        /// VBScript code embeds no other language.
        /// </summary>
        public bool HasLanguageTransitions
        {
            get { return false; }
        }

        public VBSScriptIncludeDirectiveSection ScriptIncludeDirective { get; private set; }
    }
}
