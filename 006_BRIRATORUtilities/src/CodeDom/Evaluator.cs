using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System;

namespace BRIRATOR.Utilities.CodeDom
{
	/// <summary>
	/// Dynamically compiles an expression, which may be in C#.NET or VB.NET.
	/// </summary>
	public class Evaluator
	{
		/// <summary>
		/// Dynamically evaluates an already-compiled expression object.
		/// </summary>
		private object _Compiled = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public Evaluator(Type returnType, string expression, params EvaluatorParameter[] parameters)
			: this(returnType, expression, EvaluatorLanguage.CSharp, parameters)
		{
		}
			
		/// <summary>
		/// Constructor.
		/// </summary>
		public Evaluator(Type returnType, string expression, EvaluatorLanguage language, params EvaluatorParameter[] parameters)
		{
			ConstructEvaluator(returnType, expression, language, parameters, null);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public Evaluator(Type returnType, string expression, EvaluatorLanguage language, string[] assemblies, params EvaluatorParameter[] parameters)
		{
			ConstructEvaluator(returnType, expression, language, parameters, assemblies);
		}

		/// <summary>
		/// Constructor (common code).
		/// </summary>
		private void ConstructEvaluator(Type returnType, string expression, EvaluatorLanguage language, EvaluatorParameter[] parameters, string[] assemblies)
		{
			// Builds one class, TempClass, with a public field per parameter and a TempMethod that
			// returns the expression. The class is compiled into a new in-memory assembly and
			// instantiated once.
			CodeCompileUnit compileUnit = new CodeCompileUnit();

			// Create a namespace
			CodeNamespace codeNamespace = new CodeNamespace("BRIRATOR.Utilities.CodeDom.Temp");
			// These imports let expressions use short type names such as DataTable or XmlDocument.
			compileUnit.Namespaces.Add(codeNamespace);
			codeNamespace.Imports.Add(new CodeNamespaceImport("System"));
			codeNamespace.Imports.Add(new CodeNamespaceImport("System.Data"));
			codeNamespace.Imports.Add(new CodeNamespaceImport("System.Data.SqlClient"));
			codeNamespace.Imports.Add(new CodeNamespaceImport("System.Data.OleDb"));
			codeNamespace.Imports.Add(new CodeNamespaceImport("System.Xml"));

			// If VB, we must import Microsoft.VisualBasic
			if (language == EvaluatorLanguage.VBNet)
			{
				codeNamespace.Imports.Add(new CodeNamespaceImport("Microsoft.VisualBasic"));
			}

			// Declare class that will have members to store Properties, Parameters, Etc.
			// This is different than _Compiled; it's just a container
			CodeTypeDeclaration compiledType = new CodeTypeDeclaration("TempClass");
			codeNamespace.Types.Add(compiledType);

			// Add each parameter as a public member
			foreach (EvaluatorParameter parameter in parameters)
			{
				// The field type is fixed by the value's runtime type at construction; for
				// example, 5 gives an int field. A null value gives an object field.
				Type type = parameter.Value == null ? typeof(object) : parameter.Value.GetType();
				// Two parameters with the same name would declare the same field twice and fail
				// compilation.
				CodeMemberField member = new CodeMemberField(type, parameter.Name);
				member.Attributes = MemberAttributes.Public;
				compiledType.Members.Add(member);
			}

			// Declare method definition that takes the arguments...
			CodeMemberMethod evaluateMethod = new CodeMemberMethod();
			evaluateMethod.Attributes = MemberAttributes.Public;
			evaluateMethod.ReturnType = new CodeTypeReference(returnType);
			evaluateMethod.Name = "TempMethod";
			// The expression is inserted verbatim into a return statement. It must be one
			// expression, valid in the chosen language and convertible to returnType.
			evaluateMethod.Statements.Add(new CodeMethodReturnStatement(new CodeSnippetExpression(expression)));
			compiledType.Members.Add(evaluateMethod);

			// Add Cond method to VB only. C# has inline ternary operator.
			if (language == EvaluatorLanguage.VBNet)
			{
				// VB expressions can call Cond(test, a, b). Both parts are evaluated as arguments
				// before the call, and the result is typed object.
				CodeMemberMethod conditionalMethod = new CodeMemberMethod();
				conditionalMethod.Attributes = MemberAttributes.Private;
				conditionalMethod.ReturnType = new CodeTypeReference(typeof(object));
				conditionalMethod.Name = "Cond";
				conditionalMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(bool), "Expression"));
				conditionalMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "TruePart"));
				conditionalMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "FalsePart"));
				CodeConditionStatement conditionalStatement = new CodeConditionStatement(
					new CodeVariableReferenceExpression("Expression"),
					new CodeStatement[] { new CodeMethodReturnStatement(new CodeVariableReferenceExpression("TruePart")) },
					new CodeStatement[] { new CodeMethodReturnStatement(new CodeVariableReferenceExpression("FalsePart")) });
				conditionalMethod.Statements.Add(conditionalStatement);
				compiledType.Members.Add(conditionalMethod);
			}

			// Compile code
			CodeDomProvider codeProvider;
			// Every language value other than CSharp compiles as VB.
			if (language != EvaluatorLanguage.CSharp)
				codeProvider = new VBCodeProvider();
			else
				codeProvider = new CSharpCodeProvider();
			{
				ICodeCompiler compiler = codeProvider.CreateCompiler();
				{
					CompilerParameters compilerparams = new CompilerParameters();
					compilerparams.ReferencedAssemblies.Add("System.dll");
					compilerparams.ReferencedAssemblies.Add("System.Data.dll");
					compilerparams.ReferencedAssemblies.Add("System.Xml.dll");

					// Add all the loaded assemblies to the reference list. Some assemblies
					// have no physical location (they are dynamically emitted); they can
					// be identified because they throw on access to 'Location'. They will
					// be skipped.
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					{
						// Dynamically emitted assemblies throw on Location; the empty catch skips
						// them.
						try
						{
							compilerparams.ReferencedAssemblies.Add(a.Location);
						}
						catch
						{
						}
					}

					// Add additional assemblies (mscorlib is required)
					if (assemblies != null)
						foreach (string a in assemblies)
							compilerparams.ReferencedAssemblies.Add(a);

					compilerparams.GenerateExecutable = false;
					// Each Evaluator loads another assembly into the current AppDomain, and it
					// stays loaded for the AppDomain's lifetime.
					compilerparams.GenerateInMemory = true;
					CompilerResults results = compiler.CompileAssemblyFromDom(compilerparams, compileUnit);
					{
						// Compile failures surface as ApplicationException carrying each error's
						// text, position and the compiler output.
						if (results.Errors.HasErrors)
						{
							StringBuilder errors = new StringBuilder("Error Compiling Expression: ");
							foreach (CompilerError e in results.Errors)
								errors.AppendFormat("{0} in {1} ({2}, {3})\n", e.ErrorText, e.FileName, e.Line, e.Column);
							foreach (string s in results.Output)
								errors.AppendFormat("{0}\n", s);
							throw new ApplicationException("Error Compiling Expression: " + errors.ToString());
						}
						Assembly a = results.CompiledAssembly;
						{
							// This name must match the namespace and class declared above;
							// otherwise GetType returns null.
							Type compiled = a.GetType("BRIRATOR.Utilities.CodeDom.Temp.TempClass");
							_Compiled = Activator.CreateInstance(compiled);

							// Initialize public members...
							foreach (EvaluatorParameter parameter in parameters)
							{
								// Lookup uses the name after EnsureProperName stripped it, which
								// is also the name the field was declared with.
								FieldInfo f = compiled.GetField(parameter.Name);
								f.SetValue(_Compiled, parameter.Value);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Evaluates the expression to an integer.
		/// </summary>
		public int EvaluateInt()
		{
			// Unboxing needs the exact type, so this works only when the evaluator was built with
			// typeof(int).
			return (int)Evaluate();
		}

		/// <summary>
		/// Evaluates the expression to a string.
		/// </summary>
		public string EvaluateString()
		{
			return (string)Evaluate();
		}

		/// <summary>
		/// Evalautes the expression to a bool.
		/// </summary>
		public bool EvaluateBool()
		{
			return (bool)Evaluate();
		}

		/// <summary>
		/// Evalautes the expression.
		/// </summary>
		public object Evaluate()
		{
			// Exceptions thrown by the expression arrive wrapped in TargetInvocationException.
			MethodInfo method = _Compiled.GetType().GetMethod("TempMethod");
			return method.Invoke(_Compiled, null);
		}

		/// <summary>
		/// Static version of EvaluateInt.
		/// </summary>
		public static int EvaluateToInteger(string expression, params EvaluatorParameter[] parameters)
		{
			return EvaluateToInteger(expression, EvaluatorLanguage.CSharp, parameters);
		}

		/// <summary>
		/// Static version of EvaluateInt.
		/// </summary>
		public static int EvaluateToInteger(string expression, EvaluatorLanguage language, params EvaluatorParameter[] parameters)
		{
			// Each static call compiles and loads a fresh assembly; construct an Evaluator once to
			// evaluate repeatedly.
			Evaluator e = new Evaluator(typeof(int), expression, language, parameters);
			return e.EvaluateInt();
		}

		/// <summary>
		/// Static version of EvaluateString.
		/// </summary>
		public static string EvaluateToString(string expression, params EvaluatorParameter[] parameters)
		{
			return EvaluateToString(expression, EvaluatorLanguage.CSharp, parameters);
		}

		/// <summary>
		/// Static version of EvaluateString.
		/// </summary>
		public static string EvaluateToString(string expression, EvaluatorLanguage language, params EvaluatorParameter[] parameters)
		{
			Evaluator e = new Evaluator(typeof(string), expression, language, parameters);
			return e.EvaluateString();
		}

		/// <summary>
		/// Static version of EvaluateBool.
		/// </summary>
		public static bool EvaluateToBool(string expression, params EvaluatorParameter[] parameters)
		{
			return EvaluateToBool(expression, EvaluatorLanguage.CSharp, parameters);
		}

		/// <summary>
		/// Static version of EvaluateBool.
		/// </summary>
		public static bool EvaluateToBool(string expression, EvaluatorLanguage language, params EvaluatorParameter[] parameters)
		{
			Evaluator e = new Evaluator(typeof(bool), expression, language, parameters);
			return e.EvaluateBool();
		}

		/// <summary>
		/// Evaluates the expression to an anonymous type.
		/// </summary>
		public static object Evaluate(string expression, params EvaluatorParameter[] parameters)
		{
			return Evaluate(expression, EvaluatorLanguage.CSharp, parameters);
		}

		/// <summary>
		/// Static version of Evaluate
		/// </summary>
		public static object Evaluate(string expression, EvaluatorLanguage language, params EvaluatorParameter[] parameters)
		{
			Evaluator e = new Evaluator(typeof(object), expression, language, parameters);
			return e.Evaluate();
		}

	}

  public class EvaluatorBaseClass
	{
		public EvaluatorBaseClass()
		{
		}
	}

}
