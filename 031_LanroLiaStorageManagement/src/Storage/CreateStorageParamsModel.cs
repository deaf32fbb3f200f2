using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// Модель данных с параметрами для создания хранилища
    /// </summary>
    public class CreateStorageParamsModel
    {
        /// <summary>
        /// Минимально возможный размер кэша, задаваемый в мегабайтах
        /// Присвоенное минимальное значение является эвристикой, и учитывает следующее:
        ///     - На создание хранилища отводится максимум несколько секунд
        ///     - Бутстрэп кэша хранилища может занимать очень долгое время, учитывая различный момент:
        ///         - Низкая скорость работы дисковой подсистемы
        ///         - Низкая скорость сети
        ///         - Ошибки, возникшие во время работы
        ///         - и пр.
        ///     - Для того, чтобы хранилище было успешно создано, пользователь должен иметь возможность выбрать
        ///     минимальное значение для размера кэша таким образом, чтобы гарантировать завершения
        ///     создания и синхронизации хранилища
        ///     - 128 MB является такой эвристикой
        /// </summary>
        public const long minCacheSizeMb = 128;

        /// <summary>
        /// Имя хранилища
        /// </summary>
        public string Name { get; set; }

        public string VolumeId { get; set; }

        /// <summary>
        /// Размер выделяемой памяти хранилищу (в байтах)
        /// </summary>
        public long SizeBytes { get; set; }

        /// <summary>
        /// Режим кеширования хранилища
        /// </summary>
        public CacheMode CacheMode { get; set; }
        /// <summary>
        /// Создать VMFS Datastore?
        /// </summary>
        public bool CreateVmfsDatastore { get; set; }
        /// <summary>
        /// Размер блока в байтах
        /// </summary>
        public int BlockSize { get; set; }
        /// <summary>
        /// Использовать ли MPIO
        /// </summary>
        public bool MPIO { get; set; }

        private long _cacheSizeMb;
        private IEnumerable<PriorityParamsModel<string>> _nodesPriorityInfo;

        /// <summary>
        /// Cписок Id нод, по которым необходимо создать хранилище
        /// </summary>
        public IEnumerable<string> NodesId { get; private set; }

        /// <summary>
        /// Полный путь до папки, что соответствует Cluster Shared Volume (путь
        /// до к/с тома)
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Список данных участвующих в создании хранилища (нод )
        /// </summary>
        public IEnumerable<PriorityParamsModel<string>> NodesPriorityInfo
        {
            get
            {
                return _nodesPriorityInfo;
            }
            set
            {
                _nodesPriorityInfo = value;
                // NodesId is derived each time the priority list is assigned; assigning null
                // throws here. Select is lazy, so NodesId reflects later changes to the same
                // source sequence.
                NodesId = _nodesPriorityInfo.Select(p => p.Model);
            }
        }
        /// <summary>
        /// Размер кэша для хранилища в Mb.
        /// При этом, если задан режим кэша Write-through или Write-back - задаваемый
        /// размер кэша должен быть больше чем минимальный размер кэша
        ///
        /// <seealso cref="minCacheSizeMb"></seealso>
        /// </summary>
        public long CacheSizeMb
        {
            get
            {
                return _cacheSizeMb;
            }
            // Depends on CacheMode being assigned first: with CacheMode.NONE any value is stored
            // as 0, so setting the size before the mode can drop or wrongly reject it.
            set
            {
                if (CacheMode != CacheMode.NONE)
                {
                    // Example: with write-back, 64 throws and 128 is accepted, since the bound is
                    // minCacheSizeMb inclusive.
                    if (value < minCacheSizeMb)
                    {
                        throw new Exception(LocalizationResources.Error.ERR_MSG_STORAGE_NODE_NOT_ENOUGH_RAM_FOR_CACHE);
                    }

                    _cacheSizeMb = value;
                }
                else
                {
                    _cacheSizeMb = 0;
                }
            }
        }
    }
}
