/*
 * Reads Category rows through the EF Core context, building on the generic base repository, and
 * treats categories as a three-level tree. A category's level comes from its Parent links: no
 * parent is level one, a parent without a grandparent is level two, and a parent with a
 * grandparent is level three. Queries load the Parent chain with Include/ThenInclude so that these
 * checks have data to test. The two path methods load every category into memory, find the
 * level-three match, then follow ParentId up to its second- and first-level ancestors.
 */
using Microsoft.EntityFrameworkCore;

using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.ItemComponent.Categories;


namespace IxdaLor.ERP.Infrastructure.Persistence.Repositories
{
    public class CategoryRepository  : Repository<Category>, ICategoryRepository
    {
        /// <summary>
        /// Kept so the methods can query Categories directly with includes; the same context is
        /// also passed to the base repository.
        /// </summary>
        private readonly ERPDbContext _context;
        public CategoryRepository(ERPDbContext context)
            : base(context)
        {
            _context = context;
        }

     

    



        /// <summary>
        /// Without includeRelated the base lookup is used. With it, the query loads the parent and
        /// grandparent, the child categories and the Items, and yields null when no Id matches.
        /// </summary>
        public override async Task<Category> FindAsync(Guid id, bool includeRelated = false)
        {
            if (!includeRelated)
            {
                return await base.FindAsync(id);
            }
            return await _context.Categories
                .Include(i => i.Parent)
                .ThenInclude(i => i.Parent)
          
            .Include(c => c.categories)
            .Include(i=>i.Items)
            .Where(u => u.Id == id)
            .FirstOrDefaultAsync();
            
        }

        /// <summary>
        /// Returns the direct children of id that are not soft-deleted. On an empty table it skips
        /// the filtered query and returns a new empty list, so callers get a list in both cases.
        /// </summary>
        public async Task<List<Category>> GetChildCategoryAsync( Guid? id)
        {
            if (_context.Categories.Count() > 0)
            {
                return await _context.Categories.Where(c => c.ParentId == id && c.IsDeleted == false).ToListAsync() ;
            }
         
            return await Task.FromResult(new List<Category>());
        }




        #region GetParntCategoryAsync
        /// <summary>
        /// categoryId is turned into a Guid inside the filter, and that filter only reaches the Id
        /// test for categories that already have a grandparent.
        /// </summary>
        public async Task<CategoryInItemPurchaseListModle> GetParntCategoryAsync(string  categoryId)
        {

            // Loads the whole table with three Parent levels so that the Parent and Parent.Parent
            // tests below run in memory.
            ICollection<Category> categories = await _context.Categories
           .Include(pa => pa.Parent)
           .ThenInclude(c => c.Parent)
           .ThenInclude(ce => ce.Parent)
           .Include(cel => cel.categories)
           .ToListAsync();

            // Example: for a tree A > B > C, passing C's id matches C because it has parent B and
            // grandparent A. B then matches the second-level filter and A matches the first.
            // Passing B's id finds no level-three match.
            var ThirdCategory = categories.Where(n => n.Parent != null && n.Parent.Parent != null && n.Id == new Guid(categoryId)).Select(p =>p).FirstOrDefault();
            if (ThirdCategory == null)
            {
                // An empty model is returned when the category is not at level three.
                return await Task.FromResult(new CategoryInItemPurchaseListModle());
            }
            var ScondCategores = categories.Where(n => n.Parent !=null&&
                                                       n.Parent.Parent == null &&
                                                       n.Id== ThirdCategory.ParentId).Select(p => p).FirstOrDefault();

            var FirstCategory = categories.Where(n => n.Parent == null &&
                                                      n.Id == ScondCategores.ParentId
                                                      ).Select(p => p).FirstOrDefault();
            return await Task.FromResult(new CategoryInItemPurchaseListModle
             {
                FirstCategory=new KeyValuePair { Key= FirstCategory.Id, Value=FirstCategory.Name},
                ScondCategory=new KeyValuePair { Key= ScondCategores.Id, Value = ScondCategores.Name },
                ThirdCategory=new KeyValuePair { Key= ThirdCategory.Id, Value = ThirdCategory.Name },

            });
        }
        #endregion 
        #region GetParntCategoryByNameAsync
        /// <summary>
        /// Same walk as GetParntCategoryAsync, but the level-three category is matched by exact
        /// Name, and the first match in load order wins.
        /// </summary>
        public async Task<CategoryInItemPurchaseListModle> GetParntCategoryByNameAsync(string categoryName)
        {

            ICollection<Category> categories = await _context.Categories
           .Include(pa => pa.Parent)
           .ThenInclude(c => c.Parent)
           .ThenInclude(ce => ce.Parent)
           .Include(cel => cel.categories)
           .ToListAsync();

            var ThirdCategory = categories.Where(n => n.Parent != null && n.Parent.Parent != null && n.Name == categoryName).Select(p => p).FirstOrDefault();
            if (ThirdCategory == null)
            {
                return await Task.FromResult(new CategoryInItemPurchaseListModle());
            }
            var ScondCategores = categories.Where(n => n.Parent != null &&
                                                       n.Parent.Parent == null &&
                                                       n.Id == ThirdCategory.ParentId).Select(p => p).FirstOrDefault();

            var FirstCategory = categories.Where(n => n.Parent == null &&
                                                      n.Id == ScondCategores.ParentId
                                                      ).Select(p => p).FirstOrDefault();
            return await Task.FromResult(new CategoryInItemPurchaseListModle
            {
                FirstCategory = new KeyValuePair { Key = FirstCategory.Id, Value = FirstCategory.Name },
                ScondCategory = new KeyValuePair { Key = ScondCategores.Id, Value = ScondCategores.Name },
                ThirdCategory = new KeyValuePair { Key = ThirdCategory.Id, Value = ThirdCategory.Name },

            });
        }
        #endregion
      

        

        #region GetAllAsync
        /// <summary>
        /// Builds one query that is ordered by ParentId and includes the parent chain and children,
        /// then narrows it by level. Any level value other than the three handled returns every
        /// category.
        /// </summary>
        public async Task<List<Category>> GetAllAsync<TResult>(CategoryLevel categoryLevel, System.Linq.Expressions.Expression<Func<Category, TResult>>target)
        {

            IQueryable<Category> result = _context.Categories
            .Include(pa => pa.Parent)
            .ThenInclude(c => c.Parent)
             .ThenInclude(ce => ce.Parent)
             .Include(cel => cel.categories)

            .OrderBy(p => p.ParentId);


            if (categoryLevel == CategoryLevel.levelOne)
            {
                result = result.Where(p => p.Parent == null);
                return await result.ToListAsync();
            }
            else   if (categoryLevel == CategoryLevel.SecondLevel)
            {

                 result =result.Where(n => n.Parent != null && n.Parent.Parent == null)
                .OrderBy(p => p.ParentId);
                return await result.ToListAsync();
            }
            else if (categoryLevel == CategoryLevel.Thirdlevel)
            {
               result=result.Where(n => n.Parent != null && n.Parent.Parent != null)
                 .OrderBy(p => p.ParentId);
                return await result.ToListAsync();
            }

            else
            {
                return await result.ToListAsync();

            }
        }




        #endregion







        #region IsExistAsync
        /// <summary>
        /// True when a different category, not the one with this id, already has this name ignoring
        /// case. Excluding id lets a category keep its own name.
        /// </summary>
        public async Task<bool> IsExistAsync(Guid id, string name)
        {


            return  await _context.Categories
                   .AnyAsync(u => u.Name.ToLower() == name.ToLower() && u.Id != id);
        }
        #endregion

        #region IsExistAsync
        /// <summary>
        /// Case-insensitive match over all rows, and it has no IsDeleted filter, so soft-deleted
        /// categories count too.
        /// </summary>
        public async Task<bool> IsExistAsync( string name)
        {


            return await _context.Categories
                   .AnyAsync(i => i.Name.ToLower() == name.ToLower());
        }
        #endregion
    }
}
