/*
 * Declares four plain classes whose properties carry DataAnnotations attributes, so a validator
 * reading them enforces required values and maximum string lengths, reporting overruns with the
 * French messages given. The classes share property names such as SHOP_ID and USER_ID but hold no
 * references to one another and contain no logic.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Veldeto.Entities
{
    public class SHOP_DBSMetaData
    {
        /// <summary>
        /// Because long can never be null, Required accepts any value here, including 0; the same
        /// holds for every Required long and DateTime below.
        /// </summary>
        [Required]
        public virtual long DB_TYPE { get; set; }

        /// <summary>
        /// The length check passes null or up to 1000 characters, but the Required attribute below
        /// still rejects a null, empty or whitespace-only path.
        /// </summary>
        [StringLength(1000, ErrorMessage = "Ce champ ne peut depasser 1000 caracteres")]
        [Required]
        public virtual string DB_PATH { get; set; }

        [StringLength(1000, ErrorMessage = "Ce champ ne peut depasser 1000 caracteres")]
        public virtual string DB_PASSWORD { get; set; }

        [Required]
        public virtual long SHOP_ID { get; set; }
    }
    
    public class USER_SHOPMetaData
    {
        [Required]
        public virtual long SHOP_ID { get; set; }

        [Required]
        public virtual long USER_ID { get; set; }

        /// <summary>
        /// No attribute is set, so null, true and false are all accepted.
        /// </summary>
        public virtual Nullable<bool> Expired { get; set; }

        [StringLength(200, ErrorMessage = "Ce champ ne peut depasser 200 caracteres")]
        public virtual string SHOP_RefreshToken { get; set; }

        [StringLength(200, ErrorMessage = "Ce champ ne peut depasser 200 caracteres")]
        public virtual string SHOP_AccessToken { get; set; }
    }
    
    public class ONLINE_SHOPMetaData
    {
        [Required]
        public virtual long SHOP_ID { get; set; }

        [StringLength(100, ErrorMessage = "Ce champ ne peut depasser 100 caracteres")]
        public virtual string SHOP_NAME { get; set; }

        public virtual Nullable<byte> SHOP_TYPE { get; set; }

        [StringLength(50, ErrorMessage = "Ce champ ne peut depasser 50 caracteres")]
        public virtual string SHOP_IDENTITY { get; set; }

        [StringLength(200, ErrorMessage = "Ce champ ne peut depasser 200 caracteres")]
        public virtual string SHOP_URL { get; set; }

        public virtual Nullable<long> DefaultFromAddress { get; set; }
    }
    
    public class LOCAL_USERMetaData
    {
        [Required]
        public virtual long USER_ID { get; set; }

        [StringLength(50, ErrorMessage = "Ce champ ne peut depasser 50 caracteres")]
        public virtual string USER_NAME { get; set; }

        [StringLength(50, ErrorMessage = "Ce champ ne peut depasser 50 caracteres")]
        public virtual string USER_PASSWORD { get; set; }

        /// <summary>
        /// Nullable, so a user with no recorded shop still validates.
        /// </summary>
        public virtual Nullable<long> LAST_SHOP_ID { get; set; }

        [Required]
        public virtual DateTime LAST_LOGIN_TIME { get; set; }
    }

}
