/*
 * Dense matrix of doubles stored in a private two-dimensional array whose size is fixed when an
 * instance is made. The constructor is private, so instances come only from the Create and
 * CreateRandom factories and the operators. Addition, subtraction and both multiplications return
 * new matrices and leave their operands unchanged. Norm computes the determinant by recursive
 * cofactor expansion over the minors that Det cuts out, Adjoint reuses Det and Norm for every
 * entry, and Inverse combines Norm and Adjoint. ToString and Create(string) form a text round trip
 * through Base64 of UTF-8.
 */
using System;
using System.Text;

namespace OpenApi.Maths
{
    /// <summary>
    /// 矩阵类
    /// </summary>
    public class LYMatrix
    {
        /// <summary>
        /// 行数
        /// </summary>
        public int RowCount { get; private set; }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColumnCount { get; private set; }

        /// <summary>
        /// Backing store indexed [row, column]; its dimensions match RowCount and ColumnCount, and
        /// ToArray hands out this same array.
        /// </summary>
        private double[,] _Data;

        #region 构造函数
        /// <summary>
        /// 通过指定的行和列构造矩阵
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private LYMatrix(int row, int col)
        {
            this.RowCount = row;
            this.ColumnCount = col;
            _Data = new double[row, col];
        }
        #endregion

        #region 运算
        #region 加法
        /// <summary>
        /// 矩阵加法
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="matrix2"></param>
        /// <returns></returns>
        public static LYMatrix operator +(LYMatrix matrix1, LYMatrix matrix2)
        {
            // Shapes must match exactly; on mismatch an LYException is thrown before any result is
            // built.
            if (matrix1.RowCount != matrix2.RowCount || matrix1.ColumnCount != matrix2.ColumnCount)
            {
                throw new LYException("两个矩阵的行列数不相等！");
            }
            LYMatrix result = new LYMatrix(matrix1.RowCount, matrix1.ColumnCount);
            for (int i = 0; i < matrix1.RowCount; i++)
            {
                for (int j = 0; j < matrix1.ColumnCount; j++)
                {
                    result[i, j] = matrix1[i, j] + matrix2[i, j];
                }
            }
            return result;
        }
        #endregion

        #region 减法
        /// <summary>
        /// 矩阵减法
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="matrix2"></param>
        /// <returns></returns>
        public static LYMatrix operator -(LYMatrix matrix1, LYMatrix matrix2)
        {
            if (matrix1.RowCount != matrix2.RowCount || matrix1.ColumnCount != matrix2.ColumnCount)
            {
                throw new LYException("两个矩阵的行列数不相等！");
            }
            LYMatrix result = new LYMatrix(matrix1.RowCount, matrix1.ColumnCount);
            for (int i = 0; i < matrix1.RowCount; i++)
            {
                for (int j = 0; j < matrix1.ColumnCount; j++)
                {
                    result[i, j] = matrix1[i, j] - matrix2[i, j];
                }
            }
            return result;
        }
        #endregion

        #region 乘法
        /// <summary>
        /// 矩阵数乘
        /// </summary>
        /// <param name="k"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static LYMatrix operator *(double k, LYMatrix matrix)
        {
            // Each entry is scaled into a new matrix; the source matrix is not modified.
            LYMatrix result = new LYMatrix(matrix.RowCount, matrix.ColumnCount);
            for (int i = 0; i < matrix.RowCount; i++)
            {
                for (int j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i, j] = k * matrix[i, j];
                }
            }
            return result;
        }

        /// <summary>
        /// 矩阵数乘
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        public static LYMatrix operator*(LYMatrix matrix, double k)
        {
            // This delegates so both operand orders give identical results.
            return k * matrix;
        }

        /// <summary>
        /// 矩阵乘法
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="matrix2"></param>
        /// <returns></returns>
        public static LYMatrix operator *(LYMatrix matrix1, LYMatrix matrix2)
        {
            // An m x n matrix times an n x p matrix gives m x p, so 2x3 times 3x4 yields 2x4; any
            // other pairing throws.
            if (matrix1.ColumnCount != matrix2.RowCount)
            {
                throw new LYException("矩阵维数不匹配！");
            }
            LYMatrix result = new LYMatrix(matrix1.RowCount, matrix2.ColumnCount);
            for (int i = 0; i < matrix1.RowCount; i++)
            {
                double[] r1 = matrix1.GetRow(i);
                for (int j = 0; j < matrix2.ColumnCount; j++)
                {
                    double[] c2 = matrix2.GetColumn(j);
                    // Entry (i, j) is the dot product of row i of the left matrix with column j of
                    // the right; both arrays have matrix1.ColumnCount elements, which the check
                    // above makes equal.
                    result[i, j] = _Multiply(r1, c2);
                }
            }
            return result;
        }

        /// <summary>
        /// Sums element-wise products over m1's length; its only caller passes arrays of equal
        /// length.
        /// </summary>
        private static double _Multiply(double[] m1,double[] m2)
        {
            double result = 0;
            for (int i = 0; i < m1.Length; i++)
            {
                result += m1[i] * m2[i];
            }
            return result;
        }
        #endregion
        #endregion

        #region 计算
        /// <summary>
        /// 返回子式矩阵(指一个矩阵去除所在行和列形成的矩阵)
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public LYMatrix Det(int row, int col)
        {
            // Builds a new (RowCount-1)x(ColumnCount-1) matrix without the given row and column:
            // for a 3x3 matrix, Det(1, 0) keeps rows 0 and 2 and columns 1 and 2.
            LYMatrix det = new LYMatrix(RowCount - 1, ColumnCount - 1);
            int idet = 0;
            for (int i = 0; i < RowCount; i++)
            {
                if (i == row)
                {
                    continue;
                }
                int jdet = 0;
                for (int j = 0; j < ColumnCount; j++)
                {
                    if (j == col)
                    {
                        continue;
                    }
                    det[idet, jdet++] = this[i, j];
                }
                idet++;
            }
            return det;
        }

        /// <summary>
        /// 递规计算矩阵的模，只有方阵才可以调用此方法
        /// </summary>
        /// <returns></returns>
        public double Norm()
        {
            // Non-square matrices throw here, which also makes Adjoint throw when the minors it
            // passes to Norm are non-square.
            if (this.RowCount != this.ColumnCount)
            {
                throw new LYException("只有方阵才能求模！");
            }
            // Returns the determinant, expanded recursively; the work grows roughly with the
            // factorial of the size, since each level builds one minor per row.
            return _Norm(this);
        }

        private double _Norm(LYMatrix matrix)
        {
            // The empty minor of a 1x1 matrix has determinant 1.
            double result = matrix.RowCount == 0 ? 1 : 0;
            // A 0x0 matrix, which Adjoint produces from a 1x1 matrix through Det(0, 0), matches
            // none of the branches, so the expansion loop runs zero times and the initial 1 is
            // returned.
            if (matrix.RowCount == 1)
            {
                result = matrix[0,0];
            }
            else if (matrix.RowCount == 2)
            {
                // 2x2 closed form ad - bc; for [[4,7],[2,6]] this is 24 - 14 = 10.
                result = matrix[0,0] * matrix[1,1] - matrix[0,1] * matrix[1,0];
            }
            else 
            {
                for (int i = 0; i < matrix.RowCount; i++)
                {
                    // Cofactor expansion down column 0 with alternating signs: for 3x3 this is
                    // a00*|M00| - a10*|M10| + a20*|M20|, each minor evaluated by recursion.
                    result += Math.Pow(-1, i) * matrix[i,0] * _Norm(matrix.Det(i, 0));
                }
            }
            return result;
        }

        /// <summary>
        /// 矩阵的转置
        /// </summary>
        /// <returns></returns>
        public LYMatrix Transpose()
        {
            LYMatrix result = new LYMatrix(this.ColumnCount, this.RowCount);
            for (int i = 0; i < this.RowCount; i++)
            {
                for (int j = 0; j < this.ColumnCount; j++)
                {
                    result[j, i] = this[i,j];
                }
            }
            return result;
        }

        /// <summary>
        /// 计算矩阵的伴随矩阵
        /// </summary>
        /// <returns></returns>
        public LYMatrix Adjoint()
        {
            LYMatrix result = new LYMatrix(this.RowCount, this.ColumnCount);
            for (int i = 0; i < this.RowCount; i++)
            {
                for (int j = 0; j < this.ColumnCount; j++)
                {
                    LYMatrix m = this.Det(i, j);
                    // Cofactor of (i, j): the minor's determinant with sign (-1)^(i+j), so
                    // positions whose indices sum to an odd number are negated.
                    result[i,j] = Math.Pow(-1, i + j) * m.Norm();
                }
            }
            // Transposing the cofactor matrix yields the adjugate: for [[4,7],[2,6]] the cofactors
            // [[6,-2],[-7,4]] become [[6,-7],[-2,4]].
            return result.Transpose();
        }

        /// <summary>
        /// 返回逆矩阵，矩阵的模不能等于0
        /// </summary>
        /// <returns></returns>
        public LYMatrix Inverse()
        {
            double norm = this.Norm();
            // Only an exact zero determinant is rejected; any other value, however small, is used
            // as the divisor.
            if (norm == 0)
            {
                throw new LYException("该矩阵没有逆！");
            }
            // Continuing the [[4,7],[2,6]] example, determinant 10 and adjugate [[6,-7],[-2,4]]
            // give [[0.6,-0.7],[-0.2,0.4]].
            LYMatrix adjoint = this.Adjoint();
            // The inverse is the adjugate divided by the determinant.
            return (1 / norm) * adjoint;
        }
        #endregion

        #region 获取数据
        /// <summary>
        /// 获取或设置指定行列的值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public double this[int row,int col]
        {
            get
            {
                // No bounds checks beyond the array's own; an index outside the shape throws
                // IndexOutOfRangeException.
                return _Data[row,col];
            }
            set
            {
                _Data[row, col] = value;
            }
        }

        /// <summary>
        /// 获取指定序号的行
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public double[] GetRow(int row)
        {
            // Only the upper bound is checked here; a negative index fails in the indexer with
            // IndexOutOfRangeException. The returned array is a copy.
            if (row >= RowCount)
            {
                throw new LYException("行序号过大！");
            }
            double[] result = new double[ColumnCount];
            for (int i = 0; i < ColumnCount; i++)
            {
                result[i] = this[row, i];
            }
            return result;
        }

        /// <summary>
        /// 获取指定序号的列
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public double[] GetColumn(int column)
        {
            // Same bounds rule as GetRow; the column is copied into a new array of RowCount
            // values.
            if (column >= ColumnCount)
            {
                throw new LYException("列序号过大！");
            }
            double[] result = new double[RowCount];
            for (int i = 0; i < RowCount; i++)
            {
                result[i] = this[i, column];
            }
            return result;
        }

        /// <summary>
        /// 将矩阵对象转换成二维数组
        /// </summary>
        /// <returns></returns>
        public double[,] ToArray()
        {
            // Returns the backing array itself, not a copy, so writes to it change this matrix.
            return this._Data;
        }

        /// <summary>
        /// 转换成字符串，字符被Base64转换成字符串，
        /// 使用的分隔符有：空格表示两个数字分隔符，分号表示换行符
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.RowCount; i++)
            {
                for (int j = 0; j < this.ColumnCount; j++)
                {
                    // Values are joined with single spaces within a row and rows with ';', with no
                    // trailing separator: [[1,2],[3,4]] becomes "1 2;3 4" before encoding.
                    sb.Append((j == 0 ? "" : " ") + this[i, j].ToString());
                }
                if (i != this.RowCount - 1)
                {
                    sb.Append(";");
                }
            }
            // The text is encoded as UTF-8 and then Base64, which is the form Create(string)
            // expects.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// 转换成显示字符串，矩阵格式，保存行列对齐，负数显示负号
        /// </summary>
        /// <returns></returns>
        public string ToDisplayString()
        {
            // First pass records, per column, the length of the longest value text in that column.
            int[] cws = new int[this.ColumnCount];
            for (int j = 0; j < this.ColumnCount; j++)
            {
                for (int i = 0; i < this.RowCount; i++)
                {
                    int len = this[i, j].ToString().Length;
                    if (len > cws[j])
                    {
                        cws[j] = len;
                    }
                }
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.RowCount; i++)
            {
                for (int j = 0; j < this.ColumnCount; j++)
                {
                    string v = this[i, j].ToString();
                    // Non-negative values get a leading space so their digits line up with those
                    // of negative values behind the '-'.
                    if(!v.StartsWith("-"))
                    {
                        v = string.Format(" {0}", v);
                    }
                    if (j != this.ColumnCount - 1)
                    {//不是最后一列数字，需要对齐处理
                        // Every non-final column is padded to its widest value plus 2: in a column
                        // holding 12 and -3, " 12" and "-3" both become four characters wide.
                        v = v.PadRight(cws[j] + 2);
                    }
                    sb.Append(v);
                }
                if (i != this.RowCount - 1)
                {
                    sb.Append("\r\n");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 创建指定行列并且取值在最小值和最大值之间的随机矩阵，如果最小值和最大值都是整数则生成整数
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static LYMatrix CreateRandom(int row, int col, double min, double max)
        {
            // Two decimal places are used unless both bounds are whole numbers, in which case
            // values are rounded to integers.
            int n = (min == (int)min && max == (int)max)?0:2;
            Random r = new Random();
            LYMatrix matrix = new LYMatrix(row, col);
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    // NextDouble lies in [0, 1), and the offset is rounded to n places; with
                    // 0..10, a draw of 0.96 gives 9.6, rounded to 10, so max itself can occur.
                    matrix[i, j] = min + Math.Round(r.NextDouble() * (max - min),n);
                }
            }
            return matrix;
        }

        /// <summary>
        /// 创建指定行列并且最小值和最大值正好为0~10的随机矩阵
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public static LYMatrix CreateRandom(int row, int col)
        {
            return LYMatrix.CreateRandom(row, col, 0, 10);
        }

        /// <summary>
        /// 根据ToString方法转换的字符串，转换成矩阵对象
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static LYMatrix Create(string matrix)
        {
            LYMatrix result = null;
            //首先必须Base64位解码
            byte[] bs = Convert.FromBase64String(matrix);
            matrix = Encoding.UTF8.GetString(bs);
            // ';' separates rows and ' ' separates values; the row count comes from the number of
            // ';'-separated parts.
            string[] parts = matrix.Split(';');
            for (int i = 0; i < parts.Length; i++)
            {
                string[] nums = parts[i].Split(' ');
                // The column count is fixed by the first row's value count; later rows are read
                // against it.
                if (result == null)
                {
                    result = new LYMatrix(parts.Length, nums.Length);
                }
                for (int j = 0; j < nums.Length; j++)
                {
                    // Extra values in a longer row are dropped; a shorter row leaves its remaining
                    // entries at 0.
                    if (j >= result.ColumnCount)
                    {
                        break;
                    }
                    result[i, j] = nums[j].Convert<double>();
                }
            }
            return result;
        }

        /// <summary>
        /// 根据指定二维数组创建矩阵，只能规则矩阵，不要出现锯齿类型
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static LYMatrix Create(double[,] matrix)
        {
            int rowCount = matrix.GetLength(0);//行
            int colCount = matrix.GetLength(1);//列
            LYMatrix result = new LYMatrix(rowCount, colCount);
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    // Values are copied one by one, so later changes to the source array do not
                    // affect the matrix.
                    result[i, j] = matrix[i, j];
                }
            }
            return result;
        }
        #endregion
    }
}
