using System.Collections.Generic;

namespace pelriLin
{
    public class DataEx<T>
    {
        public List<T> result { get; set; }

        /// <summary>
        /// 显示记录数据集合
        /// </summary>
        public List<T> list { get; set; }
        /// <summary>
        /// 通用记录数据集合
        /// </summary>
        public List<T> record { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int count { get; set; }


        public T info { get; set; }

        /// <summary>
        /// 扩充数据
        /// </summary>
        public string read { get; set; }

        /// <summary>
        /// 当前页
        /// </summary>
        public int pageNum { get; set; }
        /// <summary>
        /// 每页的数量
        /// </summary>
        public int pageSize { get; set; }

        /// <summary>
        /// 当前页的数量
        /// </summary>
        public int size { get; set; }
 
        /// <summary>
        /// 由于startRow和endRow不常用，这里说个具体的用法
        /// 可以在页面中"显示startRow到endRow 共size条数据"
        /// 当前页面第一个元素在数据库中的行号
        /// </summary>
        public int startRow { get; set; }
        /// <summary>
        /// 当前页面最后一个元素在数据库中的行号
        /// </summary>
        public int endRow { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        public string pages { get; set; }

        /// <summary>
        /// 上一页
        /// </summary>
        public string prePage { get; set; }
        /// <summary>
        /// 下一页
        /// </summary>
        public string nextPage { get; set; }

        /// <summary>
        /// 是否为首页
        /// </summary>
        public string isFirstPage { get; set; }
        /// <summary>
        /// 是否为末页
        /// </summary>
        public string isLastPage { get; set; }
        /// <summary>
        /// 是否具有前一页
        /// </summary>
        public bool hasPreviousPage { get; set; }
        /// <summary>
        /// 是否具有下一页
        /// </summary>
        public bool hasNextPage { get; set; }

        /// <summary>
        /// 导航页码数
        /// </summary>
        public string navigatePages { get; set; }

        /// <summary>
        /// 所有导航页号
        /// </summary>
        public List<int> navigatepageNums { get; set; }

        /// <summary>
        /// 导航条上的第一页
        /// </summary>
        public string navigateFirstPage { get; set; }
        /// <summary>
        /// 导航条上的最后一页
        /// </summary>
        public string navigateLastPage { get; set; }

        /// <summary>
        /// 第一页
        /// </summary>
        public string firstPage { get; set; }
        /// <summary>
        /// 最后一页
        /// </summary>
        public string lastPage { get; set; }

    }
}
