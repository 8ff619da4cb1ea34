using System.Collections;
using System.Collections.Generic;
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
    /// A Sub, Function, Property or Class. The ranges cover whole lines without the last line
    /// break; a member without its End statement ends with the last statement before the place
    /// where it was closed, and its EndRange is empty there.
    /// </summary>
    public class VBSMember : AstNode
    {
        public VBSMember(VBSNodeType nodeType, Identifier name, IList<Identifier> parameters)
            : base(nodeType, name.TextRange)
        {
            Name = name;
            Parameters = parameters;
        }

        /// <summary>
        /// The name with its range; its text is empty when the header names none.
        /// </summary>
        public Identifier Name { get; private set; }

        /// <summary>
        /// The parameter names with their ranges (none for a Class).
        /// </summary>
        public IList<Identifier> Parameters { get; private set; }

        /// <summary>
        /// The lines of the header statement (continued lines included).
        /// </summary>
        public TextRange HeaderRange { get; set; }

        /// <summary>
        /// The lines between the header and the End statement; empty when there are none.
        /// </summary>
        public TextRange BodyRange { get; set; }

        /// <summary>
        /// The line of the End statement.
        /// </summary>
        public TextRange EndRange { get; set; }

        public override string DisplayText
        {
            get { return Name.Text; }
        }
    }

    /// <summary>
    /// One declared variable or constant; its range is that of its name.
    /// </summary>
    public class VBSDeclaration : AstNode
    {
        public VBSDeclaration(VBSNodeType nodeType, Identifier name)
            : base(nodeType, name.TextRange)
        {
            Name = name;
        }

        public Identifier Name { get; private set; }

        public override string DisplayText
        {
            get { return Name.Text; }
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
