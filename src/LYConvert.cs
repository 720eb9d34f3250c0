/*
 * Conversion helpers: a lenient type change for loosely typed values, conversions between degrees
 * and radians, length conversions between centimetres, inches and pixels at a given dpi, and the
 * great-circle distance between two latitude and longitude points.
 */
using System;

namespace OpenApi
{
    public static class LYConvert
    {
        #region Convert

        #region ConvertType
        /// <summary>
        /// 转换类型处理。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="conversionType"></param>
        /// <returns></returns>
        public static object ChangeType(object value, Type conversionType)
        {
            if (value == null || conversionType == null)
                return null;

            // A value already of the target type, or one that is not IConvertible, is returned as
            // it is.
            if (conversionType == value.GetType() || !(value is IConvertible))
                return value;

            // A nullable target converts to its underlying type; a failed conversion still gives
            // null, the new instance of the nullable type.
            Type type = Nullable.GetUnderlyingType(conversionType) ?? conversionType;

            // Enums are parsed from the value's text outside the try, so an unknown name throws.
            if (type.IsEnum)
                return Enum.Parse(type, value.ToString());

            if (type == typeof(bool) && value is string)// 兼容数据库的true/false格式
            {
                string strValue = value as string;
                // Empty text, "0" or "false" in any case become false, and any other text, such as
                // "1" or "yes", becomes true.
                value = string.IsNullOrEmpty(strValue) || strValue == "0" || strValue.ToLower() == "false" ? "false" : "true";
            }

            try
            {
                return Convert.ChangeType(value, type);
            }
            catch
            {
                // A failed conversion gives a new instance of the target type, so "abc" converted
                // to int yields 0.
                return Activator.CreateInstance(conversionType);
            }
        }
        #endregion

        #region 弧度角度
        /// <summary>
        /// 角度转弧度转换。
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static double ToRadian(double angle) { return angle / 180 * Math.PI; }
        /// <summary> 
        /// 弧度转角度转换
        /// </summary>
        /// <param name="radian"></param>
        /// <returns></returns>
        public static float ToAngle(float radian) { return (float)(radian * 180 / Math.PI); }
        #endregion

        #region 像素，英寸，厘米转换
        /// <summary>
        /// Each step rounds to 2 decimals, so chained conversions round twice: 100 pixels at 96 dpi
        /// give 1.04 inches, and then 2.64 cm.
        /// </summary>
        public static double CMToInch(double cm) { return Math.Round(cm * 0.3937, 2); }
        public static double CMToPixel(double cm, float dpi) { return InchToPixel(CMToInch(cm), dpi); }

        public static double PixelToInch(int pixel, float dpi) { return Math.Round((double)pixel / dpi, 2); }
        public static double InchToCM(double inch) { return Math.Round(inch * 2.54, 2); }
        public static double PixelToCM(int pixel, float dpi) { return InchToCM(PixelToInch(pixel, dpi)); }

        public static int InchToPixel(double inch, float dpi) { return (int)Math.Round(inch * dpi); }
        #endregion

        /// <summary>
        /// 计算两点位置的距离
        /// </summary>
        /// <param name="lat1">第一点纬度</param>
        /// <param name="lng1">第一点经度</param>
        /// <param name="lat2">第二点纬度</param>
        /// <param name="lng2">第二点经度</param>
        /// <returns>返回距离</returns>
        public static double GetDistance(double lat1, double lng1, double lat2, double lng2)
        {
            double radLat1 = ToRadian(lat1);
            double radLng1 = ToRadian(lng1);
            double radLat2 = ToRadian(lat2);
            double radLng2 = ToRadian(lng2);
            double a = radLat1 - radLat2;
            double b = radLng1 - radLng2;
            // Haversine formula on a sphere of radius 6378.137, the Earth's equatorial radius in
            // kilometres, so the result is in kilometres.
            double result = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(b / 2), 2))) * 6378.137;
            // Rounds the distance to 4 decimal places.
            return Math.Round(result * 10000) / 10000;
        }

        #endregion
    }
}
