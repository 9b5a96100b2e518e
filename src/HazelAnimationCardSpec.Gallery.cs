/*
 * Writes a static HTML review page that shows every card in All as a linked thumbnail with its
 * title, sample count and description, in list order. Each card points at a PNG named after its
 * slug by a relative path, so the browser looks for the image in the same folder as the page.
 */
using System.IO;
using System.Net;
using System.Text;

namespace JaldeVik;

internal sealed partial record HazelAnimationCardSpec
{
    internal static void WriteGallery(string directory)
    {
        var html = new StringBuilder(
            "<!doctype html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">" +
            "<title>Hazel animation quality review</title><style>body{margin:0;background:#0d151a;color:#f8f0df;font:16px system-ui;padding:28px}" +
            "h1{color:#70e5f2;margin-bottom:6px}p{color:#c8d2d5}.grid{display:grid;grid-template-columns:repeat(auto-fit,minmax(340px,1fr));gap:18px;margin-top:28px}" +
            "a{display:block;background:#1d2a30;border-radius:12px;padding:12px;color:#70e5f2;text-decoration:none}" +
            "img{display:block;width:100%;height:230px;object-fit:cover;object-position:top;border-radius:8px;background:#121a1f}" +
            "strong,small{display:block;margin-top:8px}small{color:#c8d2d5}</style></head><body>" +
            "<h1>HAZEL · COMPLETE ANIMATION CARD GALLERY</h1>" +
            "<p>Every production pose route is shown on its own card in chronological playback order. Side-facing sequences keep one direction throughout so adjacent frames can be compared honestly.</p>" +
            "<div class=\"grid\">");
        // Iterating All in its built order keeps the page order matched to the two-digit slug
        // prefixes.
        foreach (HazelAnimationCardSpec card in All)
        {
            // Title and Description are HTML-encoded because they are free text; Slug is inserted
            // as is, and Build forms it from a two-digit number and a lowercased, hyphenated name.
            html.Append(
                $"<a href=\"{card.Slug}.png\"><img loading=\"lazy\" src=\"{card.Slug}.png\">" +
                $"<strong>{WebUtility.HtmlEncode(card.Title)}</strong>" +
                $"<small>{card.Samples} keyed phases · {WebUtility.HtmlEncode(card.Description)}</small></a>");
        }
        html.Append("</div></body></html>");
        // WriteAllText replaces any existing index.html, and it throws if the directory does not
        // exist.
        File.WriteAllText(Path.Combine(directory, "index.html"), html.ToString());
    }
}
