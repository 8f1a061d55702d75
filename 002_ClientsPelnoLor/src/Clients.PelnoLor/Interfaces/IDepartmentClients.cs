/*
 * Calls on the department and its tags. Tags live in categories, so CreateTag needs an id from
 * CreateTagsCategory before AddTagToDepartment can attach the tag; the departmentId may be null.
 */
using Clients.PelnoLor.Base;
using Clients.PelnoLor.ResponceContent;
using RestSharp;

namespace Clients.PelnoLor.Interfaces
{
    public interface IDepartmentClients
    {
        RestResponse<DepartmentResponseContent> GetDepartment();
        RestResponse<DepartmentsTagsCategoryResponseContent> GetDepartmentTagsCategory();
        RestResponse<DepartmentsTagsResponseContent> GetDepartmentTags();
        RestResponse<DepartmentsTagsCategoryCreateResponseContent> CreateTagsCategory(string categoryName);
        RestResponse<DepartmentsTagsCreateResponseContent> CreateTag(string tagName, int categoryId);
        RestResponse<DepartmentsTagsAddResponseContent> AddTagToDepartment(int tagId, int? departmentId);
        RestResponse<BasePelnoLorResponceContent> DeleteTag(int tagId);
        RestResponse<BasePelnoLorResponceContent> DeleteTagsCategory(int categoryId);
    }
}
