/*
 * Builds the text of a quotation request email. It can produce a plain list of start power supply
 * descriptions for an IODB, an HTML letter and a subject line. GenerateHtmlBody writes the
 * greeting and one list item per EmailIodbInfo entry. It then adds an optional accessory list that
 * continues numbering from the last IODB position, the closing text, and the sender block appended
 * by GenerateHtmlSignature into the same builder.
 */
using System;
using System.Linq;
using System.Text;

namespace Milatix.LionFramework.LionIoStationConfigurator
{
    public static class EmailBuilder
    {
        public static string GenerateEmailBody(IodbContainer iodb)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Configuration lines:");
            
            foreach(var line in iodb.Lines)
            {
                // Lines with no start power supply, or whose supply has no device, are skipped
                // rather than written as blank lines.
                if(line.StartPowerSupply != null && line.StartPowerSupply.Device != null)
                {
                    sb.AppendLine(line.StartPowerSupply.Device.Description.ToString());
                }
            }
            return sb.ToString();
        }

        public static string GenerateHtmlBody(IQuotationRequestViewModel viewModel)
        {
            // Carries the last position label written: first from each IODB entry, then from each
            // accessory line, so numbering runs on across both lists. It stays empty when there
            // are no IODB entries.
            string position = "";

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html lang=\"en\">");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta charset=\"UTF-8\">");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");
            sb.AppendLine("<p>Dear Sir/Madam,</p>");
            sb.AppendLine("<p>We are interested in your product/service and would like to receive a detailed offer.</p>");
            sb.AppendLine("<p>Could you please provide us with the following information:</p>");
            sb.AppendLine("<ul>");

            foreach (var eco in viewModel.EmailIodbInfo)
            {
                sb.AppendLine($"<li><u>{eco.PosNumber}</u> / Part no. - {eco.PartNumber} / " + $"<strong>{eco.OrderQuantity}</strong> units</li>");
                position = eco.PosNumber;
            }

            sb.AppendLine("</ul>");

            // The accessory section appears only when the first selection has an accessory. If the
            // first row is empty, the whole section is left out even when later rows are filled;
            // empty rows after the first are skipped in the loop.
            if (viewModel.AccessorySelections.Any() &&
                viewModel.AccessorySelections.First().SelectedAccessory != null)
            {
                sb.AppendLine("<p><b>Accessories:</b></p>");
                sb.AppendLine("<ul>");

                foreach (var accessory in viewModel.AccessorySelections)
                {
                    if (accessory.SelectedAccessory == null)
                        continue;

                    // Drops the first five characters ("Pos. ") and adds 10. With a last IODB
                    // label of "Pos. 30", accessories become "Pos. 40", then "Pos. 50". A label of
                    // five characters or fewer, such as the default "Pos.", counts as 0, so the
                    // first accessory is "Pos. 10". Non-numeric text after the prefix makes
                    // Convert.ToInt32 throw a FormatException.
                    int lastIodbId = position.Length > 5 ? Convert.ToInt32(position.Remove(0, 5)) : 0;
                    position = $"Pos. {(lastIodbId + 10).ToString()}";

                    sb.AppendLine($"<li><u>{position}</u> / Part no. - " +
                        $"{accessory.SelectedAccessory.PartNumber} / " +
                        $"<strong>{accessory.Quantity}</strong> units</li>");
                }

                sb.AppendLine("</ul>");
            }

            sb.AppendLine("<p>Please send us a detailed offer with price, delivery time and all relevant information.</p>");
            sb.AppendLine("<p>We look forward to hearing from you soon.</p>");
            sb.AppendLine("<p>Kind regards,</p>");
            sb.AppendLine("<p>");

            // The signature lines land inside the paragraph opened just above and closed just
            // after.
            GenerateHtmlSignature(viewModel, ref sb);

            sb.AppendLine("</p>");
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            return sb.ToString();
        }

        private static void GenerateHtmlSignature(IQuotationRequestViewModel viewModel, ref StringBuilder sb)
        {
            sb.AppendLine("<strong>" + viewModel.UserName + "</strong><br>");
            sb.AppendLine("<strong>" + viewModel.UserPosition + "</strong><br><br>");
            sb.AppendLine("<strong>" + viewModel.UserCompany + "</strong><br>");
            sb.AppendLine("<strong>" + viewModel.UserAddress + "</strong>");
        }

        public static string SetEmailSubject(IQuotationRequestViewModel viewModel, string subjectTemplate)
        {
            return $"{subjectTemplate} {viewModel.ProjectName}";
        }
    }
}
