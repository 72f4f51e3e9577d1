/*
 * One page of posts with paging totals; Posts starts empty, so an empty page needs no null check.
 */
using System.Collections.Generic;

namespace LandaBex.Domain.Comunidad
{
    public class ComunidadPostsResponseDto
    {
        public List<ComunidadPostListDto> Posts { get; set; } = new();

        public int Page { get; set; }
        public int PageSize { get; set; }
        public int TotalPosts { get; set; }
        public int TotalPages { get; set; }
    }
}
