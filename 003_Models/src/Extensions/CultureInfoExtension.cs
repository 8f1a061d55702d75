/*
 * Returns the ISO currency code of a culture's region, falling back to the current culture when
 * given null.
 */
using System.Globalization;

namespace ZallaTix.Sdk.Extensions
{
    public static class CultureInfoExtension
    {
        /// <summary> Получить код валюты для текущего окружения</summary>
        public static string GetCurrencyCode(this CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentCulture;
            }
            // RegionInfo needs a culture name that includes a region; for example, ru-RU gives
            // RUB.
            var regionInfo = new RegionInfo(cultureInfo.Name);
            return regionInfo.ISOCurrencySymbol;
        }
    }
}
