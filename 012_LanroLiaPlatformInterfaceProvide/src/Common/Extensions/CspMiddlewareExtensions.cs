/*
 * Builds a Content-Security-Policy header from a fluent builder set up at pipeline construction
 * and adds it to every response. UseCsp creates a CspOptionsBuilder, lets the caller's delegate
 * fill its directive builders, then Build moves each builder's token list into a CspOptions. The
 * middleware receives that options object once through its constructor and reads it on every
 * request. For each request it joins each non-empty list into a "name tokens; " segment in a fixed
 * order and appends the result as the header before passing control on.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common.Extensions;

public static class CspMiddlewareExtensions
{
    /// <summary>
    /// The delegate runs once, right away, during pipeline setup, not per request. A null delegate
    /// fails here with a NullReferenceException from Invoke.
    /// </summary>
    public static IApplicationBuilder UseCsp(this IApplicationBuilder app, System.Action<CspOptionsBuilder> builder)
    {
        var cspOptionsBuider = new CspOptionsBuilder();
        builder.Invoke(cspOptionsBuider);
        var options = cspOptionsBuider.Build();

        // UseMiddleware hands the built options to CspMiddleware's constructor next to the
        // RequestDelegate it supplies itself.
        return app.UseMiddleware<CspMiddleware>(options);
    }

    /// <summary>
    /// Each list holds the raw source or flag tokens of one directive. An empty list means the
    /// middleware leaves that directive out of the header.
    /// </summary>
    public sealed class CspOptions
    {
        public List<string> Defaults
        {
            get;
            set;
        } = new ();

        public List<string> Scripts
        {
            get;
            set;
        } = new ();

        public List<string> Styles
        {
            get;
            set;
        } = new ();

        public List<string> Images
        {
            get;
            set;
        } = new ();

        public List<string> Fonts
        {
            get;
            set;
        } = new ();

        public List<string> Media
        {
            get;
            set;
        } = new ();

        public List<string> Storage
        {
            get;
            set;
        } = new ();

        public List<string> Sandbox
        {
            get;
            set;
        } = new ();
    }

    public sealed class CspOptionsBuilder
    {
        /// <summary>
        /// Build fills and returns this single instance. It assigns the builders' own lists by
        /// reference, so tokens added to a builder afterwards would also show up in the options.
        /// </summary>
        private readonly CspOptions options = new ();

        public CspDirectiveBuilder Defaults
        {
            get;
            set;
        } = new ();

        public CspDirectiveBuilder Scripts
        {
            get;
            set;
        } = new ();

        public CspDirectiveBuilder Styles
        {
            get;
            set;
        } = new ();

        public CspDirectiveBuilder Images
        {
            get;
            set;
        } = new ();

        public CspDirectiveBuilder Fonts
        {
            get;
            set;
        } = new ();

        public CspDirectiveBuilder Media
        {
            get;
            set;
        } = new ();

        public CspSandboxDirectiveBuilder Sandbox
        {
            get;
            set;
        } = new ();

        internal CspOptionsBuilder()
        {
        }

        internal CspOptions Build()
        {
            options.Defaults = Defaults.Sources;

            options.Scripts = Scripts.Sources;

            options.Styles = Styles.Sources;

            options.Images = Images.Sources;

            options.Fonts = Fonts.Sources;

            options.Media = Media.Sources;

            options.Sandbox = Sandbox.Directives;

            return options;
        }
    }

    /// <summary>
    /// Collects sandbox flags. Each call appends one token, and duplicates are kept as given.
    /// </summary>
    public sealed class CspSandboxDirectiveBuilder
    {
        internal List<string> Directives
        {
            get;
            set;
        } = new ();

        internal CspSandboxDirectiveBuilder()
        {
        }

        /// <summary>
        /// Adds an empty token and returns void, so it can't be chained. If it is the only flag,
        /// GetDirective still counts it and emits "sandbox ; ".
        /// </summary>
        public void AllowAll() => Allow("");

        public CspSandboxDirectiveBuilder AllowDownloads() => Allow("allow-downloads");

        public CspSandboxDirectiveBuilder AllowDownloadsWithoutUserActivationEXPR() => Allow("allow-downloads-without-user-activation");

        public CspSandboxDirectiveBuilder AllowForms() => Allow("allow-forms");

        public CspSandboxDirectiveBuilder AllowModals() => Allow("allow-modals");

        public CspSandboxDirectiveBuilder AllowPopups() => Allow("allow-popups");

        public CspSandboxDirectiveBuilder AllowPopupsToEsacapeSandboxEXPR() => Allow("allow-popups-to-escape-sandbox");

        public CspSandboxDirectiveBuilder AllowPopupsPresentation() => Allow("allow-presentation");

        public CspSandboxDirectiveBuilder AllowSameOrigin() => Allow("allow-same-origin");

        public CspSandboxDirectiveBuilder AllowSctipts() => Allow("allow-scripts");

        public CspSandboxDirectiveBuilder AllowStorageAccessByUserActivationEXPR() => Allow("allow-storage-access-by-user-activation");

        public CspSandboxDirectiveBuilder AllowTopNavigation() => Allow("allow-top-navigation");

        /// <summary>
        /// Returns the same builder so that flag calls can be chained.
        /// </summary>
        private CspSandboxDirectiveBuilder Allow(string directive)
        {
            Directives.Add(directive);
            return this;
        }
    }

    /// <summary>
    /// Collects the source tokens of one fetch directive. The public Allow appends any string
    /// verbatim, with no checking or de-duplication.
    /// </summary>
    public sealed class CspDirectiveBuilder
    {
        internal List<string> Sources
        {
            get;
            set;
        } = new ();

        internal CspDirectiveBuilder()
        {
        }

        /// <summary>
        /// Keyword sources keep their single quotes because CSP syntax requires quoted keywords.
        /// Host and scheme tokens go in unquoted.
        /// </summary>
        public CspDirectiveBuilder AllowSelf() => Allow("'self'");

        public CspDirectiveBuilder AllowNone() => Allow("'none'");

        public CspDirectiveBuilder AllowAny() => Allow("*");

        public CspDirectiveBuilder AllowUnsafeScriptEval() => Allow("'unsafe-eval'");

        public CspDirectiveBuilder AllowUnsafeHashes() => Allow("'unsafe-hashes'");

        public CspDirectiveBuilder AllowUnsafeInline() => Allow("'unsafe-inline'");

        /// <summary>
        /// Adds the "data:" scheme source, which permits data: URIs for this directive.
        /// </summary>
        public CspDirectiveBuilder SetSchemaDATA() => Allow("data:");

        public CspDirectiveBuilder Allow(string source)
        {
            Sources.Add(source);
            return this;
        }
    }

    public sealed class CspMiddleware
    {
        private const string HEADER = "Content-Security-Policy";

        private readonly RequestDelegate next;

        private readonly CspOptions options;

        public CspMiddleware(RequestDelegate next, CspOptions options)
        {
            this.next = next;
            this.options = options;
        }

        /// <summary>
        /// The header is appended before the next component runs, so it is in place before any
        /// later code can start the response.
        /// </summary>
        public async Task Invoke(HttpContext context)
        {
            context.Response.Headers.Append(HEADER, GetHeaderValue());

            await next.Invoke(context);
        }

        /// <summary>
        /// Rebuilt on every request from the shared options. Example: Defaults ['self'] and Scripts
        /// ['self', 'unsafe-inline'] give "default-src 'self'; script-src 'self' 'unsafe-inline';
        /// ". If every list is empty, the result is "" and that empty value is still appended.
        /// </summary>
        private string GetHeaderValue()
        {
            var header = "";

            header += GetDirective("default-src", options.Defaults);

            header += GetDirective("script-src", options.Scripts);

            header += GetDirective("style-src", options.Styles);

            header += GetDirective("img-src", options.Images);

            header += GetDirective("font-src", options.Fonts);

            header += GetDirective("media-src", options.Media);

            header += GetDirective("sandbox", options.Sandbox);

            return header;
        }

        /// <summary>
        /// Produces the directive name, a space, the tokens joined by single spaces, and a trailing
        /// "; ". It returns "" for an empty list so the directive is skipped entirely.
        /// </summary>
        private string GetDirective(string directive, List<string> sources)
        {
            if (sources.Count > 0)
            {
                return directive + " " + string.Join(" ", sources) + "; ";
            }

            return "";
        }
    }
}
