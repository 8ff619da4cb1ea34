// Part of the stand-in for the WPF syntax-editor/text libraries (written from the callers in src/, not the real library).
// Parsing services and the Python language layer. The stand-in has no lexer or parser.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Languages.Python.Reflection;
using ActiproSoftware.Text.Languages.Python.Reflection.Implementation;
using ActiproSoftware.Text.Parsing;

namespace ActiproSoftware.Text.Parsing
{
    /// <summary>Runs parse requests; disposing it stops it.</summary>
    public interface IParseRequestDispatcher : IDisposable
    {
    }

    /// <summary>Holds the dispatcher that parse requests go to.</summary>
    public static class AmbientParseRequestDispatcherProvider
    {
        /// <summary>The dispatcher, or null when parsing runs on the calling thread.</summary>
        public static IParseRequestDispatcher Dispatcher { get; set; }
    }

    /// <summary>An error reported by a parser.</summary>
    public interface IParseError
    {
        /// <summary>The error message.</summary>
        string Description { get; }

        /// <summary>Where the error is.</summary>
        TextPositionRange PositionRange { get; }
    }
}

namespace ActiproSoftware.Text.Parsing.Implementation
{
    /// <summary>
    /// A dispatcher meant to parse on worker threads. The stand-in has no parser, so it has no
    /// threads to start or stop.
    /// </summary>
    public class ThreadedParseRequestDispatcher : IParseRequestDispatcher
    {
        /// <summary>Stops the dispatcher.</summary>
        public void Dispose()
        {
        }
    }
}

namespace ActiproSoftware.Text.Parsing.LLParser
{
    /// <summary>Parse data produced by an LL parser.</summary>
    public interface ILLParseData : IParseData
    {
        /// <summary>The errors found, in document order.</summary>
        IEnumerable<IParseError> Errors { get; }
    }
}

namespace ActiproSoftware.Text.Languages.Python
{
    /// <summary>The Python language version.</summary>
    public enum PythonVersion
    {
        /// <summary>Python 3.</summary>
        Version3,
    }

    /// <summary>Python helpers on languages.</summary>
    public static class PythonSyntaxLanguageExtensions
    {
        /// <summary>The project (search paths and so on) of a Python language, or null for other languages.</summary>
        public static IProject GetProject(this ISyntaxLanguage language)
        {
            return language?.GetService<IProject>();
        }
    }
}

namespace ActiproSoftware.Text.Languages.Python.Implementation
{
    /// <summary>The Python language. It holds its services, among them its <see cref="IProject"/>.</summary>
    public class PythonSyntaxLanguage : ISyntaxLanguage
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        private readonly PythonVersion version;

        /// <summary>Creates the language for a Python version.</summary>
        public PythonSyntaxLanguage(PythonVersion version)
        {
            this.version = version;
            RegisterService<IProject>(new PythonProject());
        }

        public void RegisterService<T>(T service) where T : class
        {
            if (service == null)
                services.Remove(typeof(T));
            else
                services[typeof(T)] = service;
        }

        public T GetService<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out object service) ? service as T : null;
        }

        public void UnregisterService<T>() where T : class
        {
            services.Remove(typeof(T));
        }

        public override string ToString() => "Python " + version;
    }

    /// <summary>The service that shows quick info tips for Python code.</summary>
    public class PythonQuickInfoProvider
    {
    }

    /// <summary>Python token ids.</summary>
    public static class PythonTokenId
    {
        /// <summary>
        /// Whether tokens with the id are classified as keywords. The stand-in has no lexer and so
        /// no token ids; no id is a keyword.
        /// </summary>
        public static bool IsKeywordClassificationType(int id)
        {
            return false;
        }
    }
}

namespace ActiproSoftware.Text.Languages.Python.Reflection
{
    /// <summary>A cache of reflection data about Python packages.</summary>
    public interface IPackageRepository
    {
    }

    /// <summary>Holds the package repository that Python languages use.</summary>
    public static class AmbientPackageRepositoryProvider
    {
        /// <summary>The repository, or null.</summary>
        public static IPackageRepository Repository { get; set; }
    }

    /// <summary>The Python project of a language.</summary>
    public interface IProject
    {
        /// <summary>Folders searched for modules, in order.</summary>
        ICollection<string> SearchPaths { get; }
    }
}

namespace ActiproSoftware.Text.Languages.Python.Reflection.Implementation
{
    /// <summary>A package repository kept in a folder.</summary>
    public class FileBasedPackageRepository : IPackageRepository
    {
        private readonly string folder;

        /// <summary>Creates a repository over a folder; the folder is not touched until it is used.</summary>
        public FileBasedPackageRepository(string folder)
        {
            this.folder = folder;
        }

        public override string ToString() => folder;
    }

    internal sealed class PythonProject : IProject
    {
        public ICollection<string> SearchPaths { get; } = new List<string>();
    }
}
