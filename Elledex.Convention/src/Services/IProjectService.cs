/*
 * Project lifecycle: create by name, open by Guid, save, close, or save under a new name. Save and
 * Close report success as bool, and SaveAs returns the resulting Project.
 */
using System;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 用来进行数据集管理的项目对象服务接口
    /// </summary>
    public interface IProjectService
    {
        Project Create(string projectName);

        Project Open(Guid projectId);

        bool Close(Project project);

        bool Save(Project project);

        Project SaveAs(Project project, string newProjectName);
    }
}
