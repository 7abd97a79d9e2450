using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
[ExcludeFromCodeCoverage]
static class ThisAssembly
{
    /// <summary>
    /// The label of the build configuration for the assembly.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The product version excluding the git revision -- <c>MAJOR.MINOR.BUILD</c>.
    /// </summary>
    internal const string AssemblyFileVersion = "1.1.2.9828";

    /// <summary>
    /// The product version excluding the git revision -- <c>MAJOR.MINOR.BUILD</c>.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.1.2+2664052efa";

    /// <summary>
    /// Some assembly information.
    /// </summary>
    internal const string AssemblyName = "Resto.Front.Api.MENA.FensaTia";

    /// <summary>
    /// Some assembly information.
    /// </summary>
    internal const string AssemblyTitle = "Resto.Front.Api.MENA.FensaTia";

    /// <summary>
    /// The public version (i.e. for public nuget package) for the assembly formatted as classic version: <c>MAJOR.MINOR.REVISION.BUILD</c>
    /// </summary>
    internal const string AssemblyVersion = "1.1.0.0";

    /// <summary>
    /// The short source signature (i.e. shortest commit sha) for the assembly. Equals "" when the git repo isn't present.
    /// </summary>
    internal const string GitCommitId = "2664052efa990a342aba2970ac44e92de44a4f42";

    /// <summary>
    /// True if the source signature is of a pre-release (i.e. dirty or the source is ahead of HEAD); false otherwise (clean).
    /// Always false if the git repo isn't present.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// True if the source signature has no further commits than the shortest signature; false otherwise.
    /// Always false if the git repo or shortObjectName isn't available.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// The root namespace of the assembly.
    /// </summary>
    internal const string RootNamespace = "Resto.Front.Api.MENA.FensaTia";

    /// <summary>
    /// The author date of the git commit the build was produced at.
    /// This is equal to <see cref="GitCommitDate"/> if there were no modifications made to the commit during rebase.
    /// </summary>
    internal static readonly System.DateTime GitCommitAuthorDate = new System.DateTime(638762599960000000L, System.DateTimeKind.Utc);

    /// <summary>
    /// The commit date of the git commit the build was produced at.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(638762599960000000L, System.DateTimeKind.Utc);
}
