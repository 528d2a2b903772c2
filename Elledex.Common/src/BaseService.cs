/*
 * Root base class that gives derived services a logger and an object mapper. Each is resolved from
 * the static service container on first read and cached for later reads. Reading either one before
 * the container is initialized throws, and the failed read leaves the field empty.
 */
using AutoMapper;
using Elledex.Convention.Services;


namespace Elledex.Common
{
    public abstract class BaseService
    {
        private ILogService _logger;
        private IMapper _mapper;

        /// <summary>
        /// 对象映射服务 Auto-mapper 接口实现
        /// </summary>
        protected IMapper Mapper
        {
            get
            {
                // The field is filled only after a successful lookup, so a failed read leaves it
                // null and the next read tries again.
                if (_mapper == null)
                {
                    _mapper = ServiceProvider.GetService<IMapper>();
                }
                return _mapper;
            }
        }

        /// <summary>
        /// Log 日志记录服务
        /// </summary>
        protected ILogService Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = ServiceProvider.GetService<ILogService>();
                }
                return _logger;
            }
        }
    }
}
