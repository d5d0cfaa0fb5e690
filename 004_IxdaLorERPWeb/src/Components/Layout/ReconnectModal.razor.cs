using Microsoft.AspNetCore.Components;

namespace IxdaLor.ERP.Web.Components.Layout {
    /// <summary>
    /// Represents the modal dialog that informs users about reconnection status when the application loses its connection to the server.
    /// </summary>
    /// <remarks>The dialog shows the state of reconnection attempts, the delay until the next attempt, and
    /// buttons that let users retry the connection or resume a paused session.</remarks>
    public class ReconnectModal : ComponentBase {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
            // --- Reconnection script module ---
            __builder.OpenElement(0, "script");
            __builder.AddAttribute(1, "type", "module");
            // Assets resolves this path to the published static-asset URL, so the script file must
            // keep this name and location. It lives in wwwroot: a .razor.js file beside a component
            // written in C# only is refused by the build (BLAZOR106).
            __builder.AddAttribute(2, "src", Assets["js/reconnect-modal.js"]);
            // The script and every element in the markup carry this same bare attribute. Blazor
            // scoped styles select on it, so new elements need it too.
            __builder.AddAttribute(3, "b-43rcz8pyys");
            __builder.CloseElement();

            // The dialog id and the *-visible class names are what Blazor's reconnection handling
            // and the script module look up. Renaming any of them breaks the status display.
            __builder.AddMarkupContent(4, "\r\n\r\n");

            // --- Reconnection UI markup ---
            __builder.AddMarkupContent(5, "<dialog id=\"components-reconnect-modal\" data-nosnippet b-43rcz8pyys><div class=\"components-reconnect-container\" b-43rcz8pyys><div class=\"components-rejoining-animation\" aria-hidden=\"true\" b-43rcz8pyys><div b-43rcz8pyys></div>\r\n            <div b-43rcz8pyys></div></div>\r\n        <p class=\"components-reconnect-first-attempt-visible\" b-43rcz8pyys>\r\n            Rejoining the server...\r\n        </p>\r\n        <p class=\"components-reconnect-repeated-attempt-visible\" b-43rcz8pyys>\r\n            Rejoin failed... trying again in <span id=\"components-seconds-to-next-attempt\" b-43rcz8pyys></span> seconds.\r\n        </p>\r\n        <p class=\"components-reconnect-failed-visible\" b-43rcz8pyys>\r\n            Failed to rejoin.<br b-43rcz8pyys>Please retry or reload the page.\r\n        </p>\r\n        <button id=\"components-reconnect-button\" class=\"components-reconnect-failed-visible\" b-43rcz8pyys>\r\n            Retry\r\n        </button>\r\n        <p class=\"components-pause-visible\" b-43rcz8pyys>\r\n            The session has been paused by the server.\r\n        </p>\r\n        <p class=\"components-resume-failed-visible\" b-43rcz8pyys>\r\n            Failed to resume the session.<br b-43rcz8pyys>Please retry or reload the page.\r\n        </p>\r\n        <button id=\"components-resume-button\" class=\"components-pause-visible components-resume-failed-visible\" b-43rcz8pyys>\r\n            Resume\r\n        </button></div></dialog>");
        }
    }
}
