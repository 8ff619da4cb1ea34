namespace LangAddOn.VBSAddOn
{
    /// <summary>
    /// Kinds of nodes of the VBScript parse tree.
    /// </summary>
    public enum VBSNodeType
    {
        CompilationUnit,
        SubMember,
        FunctionMember,
        PropertyMember,
        ClassMember,
        VariableDeclaration,
        ConstantDeclaration,
        ScriptIncludeDirectiveSection,
        ScriptIncludeDirective,
        Identifier,
        Range,
    }
}
