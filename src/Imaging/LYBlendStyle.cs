/*
 * Describes a gradient fill as a mode, an angle and two parallel lists, one of colors and one of
 * their stop positions, and turns the lists into a GDI+ ColorBlend. Add and Insert write into both
 * lists at the same index. CreateColorBlend first calls CreatePosition, which rebuilds evenly
 * spaced positions whenever the two list counts differ, so a caller may supply colors alone. Clone
 * gives the copy its own lists, so editing one object's lists leaves the other's alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.ComponentModel;

namespace OpenApi.Imaging
{
    /// <summary>
    /// 颜色填充设置
    /// </summary>
    public class LYBlendStyle : ICloneable
    {
        /// <summary>
        /// 指示颜色填充的模式，默认为单色
        /// </summary>
        [Description("指示颜色填充的模式")]
        [DefaultValue(LYFillMode.Solid)]
        public LYBlendMode Mode { get; set; }

        /// <summary>
        /// 指示颜色填充的角度，默认为0
        /// </summary>
        [Description("指示颜色填充的角度")]
        [DefaultValue(0)]
        public float Rotate { get; set; }

        /// <summary>
        /// 指示要填充的颜色集合
        /// </summary>
        [Description("指示要填充的颜色集合")]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<Color> Colors { get; set; }

        /// <summary>
        /// 指示每种颜色的位置，数量必须与Colors一致，值为0~1，且第一个必须为0，最后一个必须为1
        /// </summary>
        [Description("指示每种颜色的位置，数量必须与Colors一致，值为0~1，且第一个必须为0，最后一个必须为1")]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<float> Positions { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public LYBlendStyle()
        {
            this.Mode = LYBlendMode.Solid;
            this.Rotate = 0;
            // Both lists start empty rather than null, so Add, Insert and CreatePosition can use
            // them at once.
            this.Colors = new List<Color>();
            this.Positions = new List<float>();
        }

        /// <summary>
        /// 通过分布模式和角度构造
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="rotate"></param>
        public LYBlendStyle(LYBlendMode mode, float rotate)
            : this()
        {
            // The chained parameterless constructor has already created the empty lists; only mode
            // and angle are overridden here.
            this.Mode = mode;
            this.Rotate = rotate;
        }
        #endregion

        #region 设置
        #region 添加颜色和位置
        /// <summary>
        /// 添加颜色和位置
        /// </summary>
        /// <param name="color"></param>
        /// <param name="position"></param>
        public void Add(Color color, float position)
        {
            this.Colors.Add(color);
            this.Positions.Add(position);
        }

        /// <summary>
        /// 插入颜色和位置
        /// </summary>
        /// <param name="index"></param>
        /// <param name="color"></param>
        /// <param name="position"></param>
        public void Insert(int index, Color color, float position)
        {
            // The same index goes to both lists, so it must be within 0..Count of each;
            // List.Insert throws ArgumentOutOfRangeException otherwise.
            this.Colors.Insert(index, color);
            this.Positions.Insert(index, position);
        }
        #endregion

        #region 创建颜色或位置
        /// <summary>
        /// 创建位置
        /// </summary>
        public void CreatePosition()
        {
            // Only the counts are compared, so a matching number of positions is kept even if out
            // of order or outside 0..1. With 3 colors and 2 positions the list is cleared and
            // rebuilt as 0, 0.5, 1.
            if (this.Positions.Count == this.Colors.Count)
            {//颜色和位置的数量相同，不需要执行任何操作
                return;
            }
            this.Positions.Clear();
            int count = this.Colors.Count;
            for (int i = 0; i < count; i++)
            {
                // Stops are spread evenly from 0 to 1; for 5 colors this gives 0, 0.25, 0.5, 0.75,
                // 1.
                this.Positions.Add((float)i / (float)(count - 1));
            }
        }

        /// <summary>
        /// 根据颜色和位置创建颜色混合对象
        /// </summary>
        /// <returns></returns>
        public ColorBlend CreateColorBlend()
        {
            // This can rewrite this object's Positions list as a side effect before the arrays are
            // taken.
            this.CreatePosition();
            // ToArray copies both lists, so later edits to Colors or Positions do not change the
            // returned blend.
            return new System.Drawing.Drawing2D.ColorBlend
            {
                Colors = this.Colors.ToArray(),
                Positions = this.Positions.ToArray()
            };
        }
        #endregion
        #endregion

        #region ICloneable 成员

        /// <summary>
        /// 克隆一个对象，对象的内存地址是否一样
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            LYBlendStyle blendStyle = new LYBlendStyle(this.Mode, this.Rotate);
            // Color and float are value types, so AddRange copies the entries into the new
            // object's own lists.
            blendStyle.Colors.AddRange(this.Colors);
            blendStyle.Positions.AddRange(this.Positions);
            return blendStyle;
        }
        #endregion
    }
}
