/*
 * Builds a Windows Forms tree view outline of a parsed document by walking its syntax tree,
 * reusing existing tree nodes slot by slot so that repeated passes change only what differs.
 * Process starts at the compilation unit, and ProcessNode sends each syntax node either to the
 * filtered walk or to the walk that mirrors every node. The filtered walk opens and closes tree
 * entries only for chosen .NET and VBS node kinds. StartRoot must run before any StartNode or
 * EndNode, because it creates the two stacks of slot indexes and child counts that they all share,
 * and EndRoot ends the batch update StartRoot began. After the walk, include directives and syntax
 * errors are appended as their own group nodes.
 */
namespace TabbedSyntaxEditor {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using ActiproSoftware.SyntaxEditor;
	using ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast;

	using LangAddOn.VBSAddOn;
	using LangAddOn.VBSAddOn.Ast;

	using DotNetAstNode = ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast.AstNode;
	using VBSBaseAstNode = LangAddOn.VBSAddOn.Ast.AstNode;

	public class DocumentOutlineUpdater
	{
        /// <summary>
        /// Keys and texts of the group nodes at the root of the tree; GetContextNode finds a group
        /// by this key.
        /// </summary>
        const string C_VARIABLES = "Variables";
		const string C_FUNCTIONS = "Functions";
        const string C_WARNINGS = "Errors";
        const string C_PROPERTIES = "Properties";
        const string C_INCLUDES = "Includes";

		//
		// Private variables
		//
		private TreeView documentOutlineTreeView;
		/// <summary>
		/// Compared with the tree view's Tag: when they differ, StartRoot clears the tree and
		/// EndRoot scrolls back to the first node.
		/// </summary>
		private string guid;
		/// <summary>
		/// Tree node that new entries are added under; null means the root level of the tree view
		/// itself.
		/// </summary>
		private TreeNode parentTreeNode;
		/// <summary>
		/// Stack with its top at index 0, holding how many entries have been started under each
		/// open entry; StartNode pushes a zero for the entry it starts and EndNode pops it.
		/// </summary>
		private ArrayList treeNodeChildren;
		/// <summary>
		/// Stack with its top at index 0, holding the next child slot to fill or reuse at each
		/// level entered by a descending StartNode; StartRoot seeds it with one entry for the root
		/// level.
		/// </summary>
		private ArrayList treeNodeIndices;
		/// <summary>
		/// Chooses between the filtered walk and the walk that shows every syntax node; Process
		/// resets it to false before each pass.
		/// </summary>
		private bool showAllNodesActive;
	

		public DocumentOutlineUpdater(string guid, TreeView documentOutlineTreeView) {
			this.guid = guid;
			this.documentOutlineTreeView = documentOutlineTreeView;
		}

		/// <summary>
		/// Top of treeNodeIndices, the next slot to fill at the current level; usable only after
		/// StartRoot has created the stack.
		/// </summary>
		private int CurrentTreeNodeIndex {
			get {
				return (int)treeNodeIndices[0];
			}
			set {
				treeNodeIndices[0] = value;
			}
		}


		/// <summary>
		/// Closes the entry started last. Without moveUp it trims the subnodes of the last filled
		/// tree node at this level down to the count kept for the closing entry, then pops that
		/// count. With moveUp it also trims the current parent's children past the last slot used
		/// in this pass and returns to the grandparent, so entries left from an earlier pass
		/// disappear; at the root level it removes root nodes from the current slot onward instead.
		/// </summary>
		private void EndNode(bool moveUp) {
			if (!(moveUp)) {
				if (parentTreeNode != null) {
					// The slot minus one is the tree node filled last at this level; the bounds
					// test skips the trim when no slot has been used yet or the slot lies past the
					// existing nodes.
					if ((CurrentTreeNodeIndex > 0) && ((CurrentTreeNodeIndex - 1) < parentTreeNode.Nodes.Count)) {
						RemoveChildNodes(parentTreeNode.Nodes[(CurrentTreeNodeIndex - 1)], ParentTreeNodeChildCount);
					}
				}
			}

			// Pops the child count pushed by the matching StartNode.
			treeNodeChildren.RemoveAt(0);

			// Move the parent node up
			if (moveUp) {
				if (parentTreeNode != null) {
					RemoveChildNodes(parentTreeNode, CurrentTreeNodeIndex);
					treeNodeIndices.RemoveAt(0);
					parentTreeNode = parentTreeNode.Parent;
				} else {
					// Example: with 5 root nodes and slot 3 reached, the nodes at indexes 3 and 4
					// are removed.
					while(CurrentTreeNodeIndex < documentOutlineTreeView.Nodes.Count) {
						documentOutlineTreeView.Nodes.RemoveAt(CurrentTreeNodeIndex);
					}
				}
			}
		}


		/// <summary>
		/// Closes the root level, dropping root nodes past the last slot used, and ends the batch
		/// update begun by StartRoot.
		/// </summary>
		private void EndRoot() {
			EndNode(true);

			// Scrolls to the top only when the Tag differs from guid, the same case in which
			// StartRoot cleared the tree.
			if (documentOutlineTreeView.Tag != guid) {
				if (documentOutlineTreeView.Nodes.Count > 0) {
					documentOutlineTreeView.TopNode = documentOutlineTreeView.Nodes[0];
				}
			}
			documentOutlineTreeView.EndUpdate();
		}

		/// <summary>
		/// Top of treeNodeChildren, the number of entries started under the currently open entry.
		/// </summary>
		private int ParentTreeNodeChildCount {
			get {
				return (int)treeNodeChildren[0];
			}
			set {
				treeNodeChildren[0] = value;
			}
		}

		/// <summary>
		/// Walks each child through ProcessNode. When the node is itself a compilation unit it
		/// replaces the unit passed down, so the language transition checks use the nearest
		/// enclosing unit.
		/// </summary>
		private void ProcessChildNodes(ICompilationUnit compilationUnit, IAstNode node) {
			// Process any child nodes
			if (node.ChildNodeCount > 0) {
				if (node is ICompilationUnit)
					compilationUnit = (ICompilationUnit)node;

				foreach (IAstNode childNode in node.ChildNodes)
					ProcessNode(compilationUnit, childNode);
			}
		}

		/// <summary>
		/// Filtered walk: the first switch opens an entry for chosen node kinds, the children are
		/// walked, and the second switch closes what the first opened, so each case that starts an
		/// entry must end it under the same condition. Type members open descending sections,
		/// statements and members add entries at the current level, and nodes of any other kind add
		/// nothing while their children are still walked.
		/// </summary>
		private void ProcessTreeNode(ICompilationUnit compilationUnit, IAstNode node) {
			if (node is DotNetAstNode) {
				bool bGenericNode = false;

				// Process the current node
				DotNetAstNode dotNetNode = node as DotNetAstNode;

				switch (dotNetNode.NodeType) 	{
					// COMPILATION_UNIT - ICompilationUnit
					case DotNetNodeType.CompilationUnit:
						// Only allow the root to start a section
						if (node.ParentNode == null)
							StartRoot();
						break;
				
					// Top-Level nodes that start a section
					case DotNetNodeType.ClassTypeMember:
					case DotNetNodeType.StructTypeMember:
					case DotNetNodeType.InterfaceTypeMember:
					case DotNetNodeType.EnumTypeMember:
					case DotNetNodeType.DelegateTypeMember:
					case DotNetNodeType.StandardModuleTypeMember:
						StartNode(true, node);
						break;
						
					// Directive sections open an entry only when they hold directives; the closing
					// switch repeats the same test so start and end stay paired.
					case DotNetNodeType.ExternAliasDirectiveSection:
                        if (((ExternAliasDirectiveSection)node).Directives.Count > 0)
							StartNode(true, node);
						break;

					case DotNetNodeType.UsingDirectiveSection:	
                        if (((UsingDirectiveSection)node).Directives.Count > 0)
							StartNode(true, node);
						break;

					// A using directive whose parent is a namespace body inside a namespace member
					// sets bGenericNode and adds nothing, and the closing switch then skips its
					// EndNode; any other using directive goes under the Variables group when that
					// group exists at the current level.
					case DotNetNodeType.UsingDirective:
						DotNetAstNode parentAstNode = dotNetNode.ParentNode as DotNetAstNode;

						if (parentAstNode != null) {
							if(parentAstNode.NodeType == DotNetNodeType.NamespaceBodyContent) {
								DotNetAstNode namespaceNode = parentAstNode.ParentNode as DotNetAstNode;
								
								if (namespaceNode != null) {
									if ((namespaceNode.NodeType == DotNetNodeType.FileNamespaceMember) ||
										(namespaceNode.NodeType == DotNetNodeType.NamespaceMember) ) {
										bGenericNode =  true;
										break;
									}
								}
							}
						}
						
						StartNodeSpecial(C_VARIABLES, false, node);

						// When the compilation unit has no language transitions the method returns
						// here, so the directive's children are not walked and the closing switch
						// below is not reached.
						if (compilationUnit != null && !compilationUnit.HasLanguageTransitions)
							return; 

						break;
					#region Generic Child Nodes

					// Generic child nodes
					case DotNetNodeType.ConstructorMember:
					case DotNetNodeType.MethodMember:
					case DotNetNodeType.FieldMember:
					case DotNetNodeType.TryStatement:
					case DotNetNodeType.CatchClause:					
					case DotNetNodeType.LockStatement:					
					case DotNetNodeType.ForEachStatement:
					case DotNetNodeType.DoStatement:
					case DotNetNodeType.WhileStatement:
					case DotNetNodeType.ForStatement:
					case DotNetNodeType.UsingStatement:
					case DotNetNodeType.FixedStatement:
					case DotNetNodeType.IfStatement:
					case DotNetNodeType.UnknownScopedCodeEntity:
						StartNode(false, node);

						// Same early return as for using directives: these statements and members
						// get an entry, but their nested nodes are not walked and the closing
						// switch is skipped.
						if (compilationUnit != null && !compilationUnit.HasLanguageTransitions)
							return; 

						break;
				
				#endregion
				}

				// Process any child nodes
				ProcessChildNodes(compilationUnit, node);

				// Close the just opened sub section
				switch (dotNetNode.NodeType) 	{
					// Only the root unit closes the root, matching StartRoot in the first switch;
					// nested units only have their children walked.
					case DotNetNodeType.CompilationUnit:
						if (node.ParentNode == null)
							EndRoot();
						break;

					// Top-Level nodes that end a section
					case DotNetNodeType.ClassTypeMember:
					case DotNetNodeType.StructTypeMember:
					case DotNetNodeType.InterfaceTypeMember:
					case DotNetNodeType.EnumTypeMember:
					case DotNetNodeType.DelegateTypeMember:
					case DotNetNodeType.StandardModuleTypeMember:
						EndNode(true);
						break;

					case DotNetNodeType.ExternAliasDirectiveSection:
						if (((ExternAliasDirectiveSection)node).Directives.Count > 0)
							EndNode(true);
						break;

					case DotNetNodeType.UsingDirectiveSection:
						if (((UsingDirectiveSection)node).Directives.Count > 0)
							EndNode(true);
						break;

					// Closes only the using directives that were started in the first switch.
					case DotNetNodeType.UsingDirective:
						if (bGenericNode == false)	{
							EndNode(false);
						}

						break;

					// Generic child nodes
					case DotNetNodeType.ConstructorMember:
					case DotNetNodeType.MethodMember:
					case DotNetNodeType.TryStatement:
					case DotNetNodeType.CatchClause:					
					case DotNetNodeType.LockStatement:					
					case DotNetNodeType.ForEachStatement:
					case DotNetNodeType.DoStatement:
					case DotNetNodeType.WhileStatement:
					case DotNetNodeType.ForStatement:
					case DotNetNodeType.UsingStatement:
					case DotNetNodeType.FixedStatement:
					case DotNetNodeType.IfStatement:
					case DotNetNodeType.UnknownScopedCodeEntity:
						EndNode(false);
						break;

					// Leaf nodes
					case DotNetNodeType.FieldMember:
						// Fields appear in the generic list of the first switch and are closed the
						// same way here.
						EndNode(false);
						break;
				}

                return;
			}

			// VBS trees follow the same open, walk and close pattern: the root compilation unit
			// sets up the tree, Sub members open descending sections, and properties and functions
			// go under their named group when GetContextNode finds one at the current level,
			// otherwise at the current level itself.
			if (node is VBSBaseAstNode) {
				VBSBaseAstNode vbsNode = node as VBSBaseAstNode;

				switch (vbsNode.NodeType) {
					// VBSCRIPT - ICompilationUnit
					case VBSNodeType.CompilationUnit:
						// Only allow the root to start a section
						if (node.ParentNode == null)
							StartRoot();
						break;
				
					// Top-Level nodes
					case VBSNodeType.SubMember:
                        {
                            StartNode(true, node);
						    break;
                        }

					#region Generic Child Nodes

					// Generic child nodes
					// Declarations go under the "Variables" group at the script level; local ones
					// stay under their member.
					case VBSNodeType.VariableDeclaration:
					case VBSNodeType.ConstantDeclaration:
						StartNodeSpecial(C_VARIABLES, false, node);
						
						if (compilationUnit != null && !compilationUnit.HasLanguageTransitions)
							return; 

						break;

					case VBSNodeType.PropertyMember:
						StartNodeSpecial(C_PROPERTIES, false, node);
						
						if (compilationUnit != null && !compilationUnit.HasLanguageTransitions)
							return; 

						break;

                    case VBSNodeType.FunctionMember:
                        StartNodeSpecial(C_FUNCTIONS, false, node);

                        if (compilationUnit != null && !compilationUnit.HasLanguageTransitions)
                            return;

                        break;
                    #endregion
                }

                // Process any child nodes
                ProcessChildNodes(compilationUnit, node);

                // Close the just opened sub section
                switch (vbsNode.NodeType) 	{
					case VBSNodeType.CompilationUnit:
						if (node.ParentNode == null)
							EndRoot();
						break;

					// Closes the descending section opened for the Sub member and trims its stale
					// children.
					case VBSNodeType.SubMember:
                        EndNode(true);
						break;

					// Generic end code entity nodes
					case VBSNodeType.VariableDeclaration:
                    // Entries placed under a group or at the current level close without moving
                    // up.
                    case VBSNodeType.ConstantDeclaration:
                    case VBSNodeType.FunctionMember:
                    case VBSNodeType.PropertyMember:
                        EndNode(false);
						break;
				}
			}
		}

		/// <summary>
		/// Unfiltered walk: every node opens a descending entry, with each compilation unit
		/// starting the root instead, so the tree follows the syntax tree node for node.
		/// </summary>
		private void ProcessTreeNodeAll(ICompilationUnit compilationUnit, IAstNode node) {
			if (node is ICompilationUnit) {
				StartRoot();
			} else {
				StartNode(true, node);
			}
			ProcessChildNodes(compilationUnit, node);
			if (node is ICompilationUnit) {
				EndRoot();
			} else {
				EndNode(true);
			}
		}
	
		/// <summary>
		/// Dispatch point for every node, called by Process for the root and by ProcessChildNodes
		/// for each child.
		/// </summary>
		private void ProcessNode(ICompilationUnit compilationUnit, IAstNode node) {
			if (ShowAllNodesActive == false)
				ProcessTreeNode(compilationUnit, node);
			else
				ProcessTreeNodeAll(compilationUnit, node);
		}
 
		/// <summary>
		/// Keeps the first count children of node and removes the rest; a count at or above the
		/// child total removes nothing.
		/// </summary>
		private void RemoveChildNodes(TreeNode node, int count){
			while (count < node.Nodes.Count)
				node.Nodes.RemoveAt(count);
		}

		/// <summary>
		/// Falls back to ToString when reading DisplayText throws, then delegates with the node's
		/// image index.
		/// </summary>
		private void StartNode(bool moveDown, IAstNode node) {
			string textDisplayText = "";
			try {
				textDisplayText = node.DisplayText;
			} catch {
				textDisplayText = node.ToString();
			}
			
			StartNode(moveDown, node, textDisplayText, node.ImageIndex);
		}
		
		/// <summary>
		/// Starts the node below the group node with the specified key, if that group node exists.
		/// </summary>
		/// <param name="context">The context, often the name of the group node expressed as text.</param>
		/// <param name="moveDown">Whether or not to move down.</param>
		/// <param name="node">The node.</param>
		private void StartNodeSpecial(string context, bool moveDown, IAstNode node ) {
			// Only the parent is swapped for the call; the slot index and child count stacks stay
			// those of the enclosing level, and the previous parent is restored afterwards so the
			// walk continues where it was.
			TreeNode oldParentTreeNode = parentTreeNode;
			TreeNode newParentTreeNode = GetContextNode(context);

			if (newParentTreeNode != null) {
				parentTreeNode = newParentTreeNode;
			}
			
			StartNode(moveDown, node );
			parentTreeNode = oldParentTreeNode;
		}

		/// <summary>
		/// Gets the node in the tree within the current parent node scope with the specified key.
		/// </summary>
		/// <param name="context">The context, often the name of the group node expressed as text.</param>
		/// <returns >The context node, or null.</returns>
		private TreeNode GetContextNode(string context) {
			TreeNodeCollection nodes = null;
			
			if (parentTreeNode == null) {
				nodes = documentOutlineTreeView.Nodes;
			} else {
				nodes = parentTreeNode.Nodes;
			}
			
			if (nodes != null) {
				// IndexOfKey matches the name given to Nodes.Add, which StartRoot and the group
				// code set to the group constant; -1 means no such group in this scope.
				int idx = nodes.IndexOfKey(context);
				if (-1 != idx) {
					return nodes[idx];
				}
			}

			return null;
		}

		/// <summary>
		/// Fills the next slot at the current level: it counts the slot for the open entry, pushes
		/// a zero child count for the new entry, then creates a tree node when the slot lies past
		/// the existing children or reuses the node already there. With moveDown the new node
		/// becomes the parent and a fresh slot index of 0 is pushed, so its children are matched
		/// against its own existing subnodes. Example: at slot 2 with 4 existing children, node 2
		/// is reused and the slot becomes 3.
		/// </summary>
		private void StartNode(bool moveDown, IAstNode node, string text, int imageIndex) {
			ParentTreeNodeChildCount +=1;
			treeNodeChildren.Insert(0, 0);

			bool createNode = false;
			if (parentTreeNode == null) {
				if (CurrentTreeNodeIndex >= documentOutlineTreeView.Nodes.Count)
					createNode = true;
			} else {
				if (CurrentTreeNodeIndex >= parentTreeNode.Nodes.Count)
					createNode = true;
			}

			TreeNode newNode;
			if (createNode) {
				newNode = new TreeNode();
				newNode.Text = text;
				newNode.ImageIndex = imageIndex;
				newNode.SelectedImageIndex = imageIndex;
				newNode.Tag = node;

				if (parentTreeNode == null) {
					documentOutlineTreeView.Nodes.Add(newNode);
				} else {
					parentTreeNode.Nodes.Add(newNode);
					// A new child expands its parent so the added entry is shown.
					if (!(parentTreeNode.IsExpanded))
						parentTreeNode.Expand();
				}
			} else {
				if (parentTreeNode == null) {
					newNode = documentOutlineTreeView.Nodes[CurrentTreeNodeIndex];
				} else {
					newNode = parentTreeNode.Nodes[CurrentTreeNodeIndex];
				}

				// Check to see if we can reuse it
				if (newNode.Text != text) {
					newNode.Text = text;
				}
				if (newNode.ImageIndex != imageIndex) {
					newNode.ImageIndex = imageIndex;
					newNode.SelectedImageIndex = imageIndex;
				}
				newNode.Tag = node;
			}
			
			CurrentTreeNodeIndex +=1;

			if (moveDown) {
				parentTreeNode = newNode;
				treeNodeIndices.Insert(0, 0);
			}
		}

		/// <summary>
		/// Starts a pass: begins a batch update, clears the tree when its Tag differs from guid,
		/// resets the parent to the root level and both stacks to a single zero entry, and adds the
		/// Functions and Variables groups.
		/// </summary>
		private void StartRoot() {
			documentOutlineTreeView.BeginUpdate();

			if (documentOutlineTreeView.Tag != guid) {
				documentOutlineTreeView.Nodes.Clear();
			}

			parentTreeNode = null;

			treeNodeIndices = new ArrayList();
			treeNodeIndices.Add(0);
			treeNodeChildren = new ArrayList();
			treeNodeChildren.Add(0);

			// Functions
			int functionIndex = 7;
			// The group nodes are appended after the slot-based reuse state is reset, and the first
			// top-level slot lies after them, so the walk does not write over the groups.
			documentOutlineTreeView.Nodes.Add(C_FUNCTIONS, C_FUNCTIONS, functionIndex, functionIndex); 
			
			// Variables
			int variableIndex =5;
			documentOutlineTreeView.Nodes.Add(C_VARIABLES, C_VARIABLES, variableIndex, variableIndex); 
			// After a clear, Functions and Variables take slots 0 and 1 and the walk starts
			// filling at slot 2.
			CurrentTreeNodeIndex = documentOutlineTreeView.Nodes.Count;
		}

        /// <summary>
        /// Adds an Errors group at the root, only when the unit reports at least one syntax error,
        /// with one entry per error up to 100, each labelled with the error message and tagged with
        /// a VBSAstNode built from the error's text range.
        /// </summary>
        private void ProcessErrors(ICompilationUnit compilationUnit)
        {
            IList errors = compilationUnit.SyntaxErrors; 
            if (errors != null && errors.Count > 0)
            {
                int errorImageIndex = 1; 
                documentOutlineTreeView.Nodes.Add(C_WARNINGS, C_WARNINGS, errorImageIndex, errorImageIndex); 
                TreeNode errorsParentNode = GetContextNode(C_WARNINGS);
                if (errorsParentNode != null)
                {
                    documentOutlineTreeView.BeginUpdate();

                    //this is for potential endLess Loop!!
                    for (int i = 0; i < 100 && i < errors.Count; ++i)   
                    {
                        // Each list item is cast to SyntaxError, so an item of another type throws
                        // InvalidCastException.
                        SyntaxError error = (SyntaxError)errors[i];
                        VBSAstNode tag = new VBSAstNode(error.TextRange);
                        TreeNode newNode = new TreeNode();
                        newNode.Text = error.Message;
                        newNode.ImageIndex = errorImageIndex;
                        newNode.SelectedImageIndex = errorImageIndex;
                        newNode.Tag = tag;
                        errorsParentNode.Nodes.Add(newNode);
                    }

                    documentOutlineTreeView.EndUpdate();
                }
            }
        }


        /// <summary>
        /// Adds an Includes group listing the script include directives of a VBSCompilationUnit, up
        /// to 100, each tagged with a VBSAstNode for its text range; other compilation units and
        /// units without directives add nothing.
        /// </summary>
        private void ProcessScriptIncludes(ICompilationUnit compilationUnit)
        {
           VBSCompilationUnit vbscompilationUnit = compilationUnit as VBSCompilationUnit;

           if (vbscompilationUnit != null && vbscompilationUnit.ScriptIncludeDirective != null && vbscompilationUnit.ScriptIncludeDirective.Directives != null)
           {
               IAstNodeList scriptIncludenodeList = vbscompilationUnit.ScriptIncludeDirective.Directives ;
               if (scriptIncludenodeList != null && scriptIncludenodeList.Count > 0)
               {
                   int includeImageIndex = 2;
                   documentOutlineTreeView.Nodes.Add(C_INCLUDES, C_INCLUDES, includeImageIndex, includeImageIndex);
                   TreeNode includeParentNode = GetContextNode(C_INCLUDES);
                   if (includeParentNode != null)
                   {
                       documentOutlineTreeView.BeginUpdate();

                       //this is for potential endLess Loop!!
                       for (int i = 0; i < 100 && i < scriptIncludenodeList.Count; ++i)
                       {
                           VBSScriptIncludeDirective scriptincludeNode = (VBSScriptIncludeDirective)scriptIncludenodeList[i];
                           VBSAstNode tag = new VBSAstNode(scriptincludeNode.TextRange);
                           TreeNode newNode = new TreeNode();                          
                           if (scriptincludeNode.Scope  == null)
                           {
                               newNode.Text = scriptincludeNode.NamespaceName.Text;
                           }
                           else
                           {
                               // With a scope, name and scope are joined by a comma, so lib and
                               // main give lib,main.
                               newNode.Text = scriptincludeNode.NamespaceName.Text + "," + scriptincludeNode.Scope.Text;
                           }
                           newNode.ImageIndex = includeImageIndex;
                           newNode.SelectedImageIndex = includeImageIndex;
                           newNode.Tag = tag;
                           includeParentNode.Nodes.Add(newNode);
                       }

                       documentOutlineTreeView.EndUpdate();
                   }
               }
           }
        }


        private bool ShowAllNodesActive {
			get {
				return showAllNodesActive; 
			}
			set {
				showAllNodesActive = value;
			}
		}

		/// <summary>
		/// Entry point: resets to the filtered walk, rebuilds the outline from the compilation
		/// unit, then appends the Includes and Errors groups. These are added after EndRoot has
		/// dropped root nodes past the last used slot, so this pass does not trim them.
		/// </summary>
		public void Process(ICompilationUnit compilationUnit) {
			showAllNodesActive = false;
			ProcessNode(compilationUnit, compilationUnit);
            ProcessScriptIncludes(compilationUnit);
            ProcessErrors(compilationUnit);
		}		
	}
}
