/*
 * Turns the mapping table into one display string of categories, with each FromName as a category
 * and its ToSubstitutionText values as the description. Items are filtered, grouped by FromName
 * and ordered by DisplayOrder, then their texts are joined with spaces and each description is
 * truncated. Each category is written as "Name [Description]", and categories are separated by ",
 * ". Returns null when the repository is null or no usable items remain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Framework.Util;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using Newtonsoft.Json;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    public static class AidlCategories
    {
        /// <summary>
        /// For example, "Lab" items with texts "blood" (order 1) and "urine" (order 2), plus
        /// "Imaging" with "x-ray", give "Lab [blood urine], Imaging [x-ray]". Group order follows
        /// the dictionary's enumeration order.
        /// </summary>
        public static string GetCategoriesFromMappingTable(IMappingItemRepository mappingItemRepository, int maxDescriptionLen = 200)
        {
            if (mappingItemRepository == null)
            {
                return null;
            }

            var groupedItems = GetItemsWithTextGroupedByFromName(mappingItemRepository.GetAllItems());
            if (groupedItems == null || groupedItems.Count == 0)
            {
                return null;
            }

            var categoryTextsList = CombineTextByGroup(groupedItems);
            var categoryAndDescriptions = GetCategoryDescriptionsAndNames(categoryTextsList, maxDescriptionLen);
            return categoryAndDescriptions;
        }

        private static Dictionary<string, List<MappingSourceToDestinationDto>> GetItemsWithTextGroupedByFromName(
            IList<MappingSourceToDestinationDto> items)
        {
            // Items missing either FromName or ToSubstitutionText are dropped before grouping.
            // Grouping uses the default string comparison, so names differing only in case form
            // separate categories.
            var groupedItems = items
                .Where(item => !String.IsNullOrWhiteSpace(item.FromName) && 
                               !String.IsNullOrWhiteSpace(item.ToSubstitutionText))
                .GroupBy(item => item.FromName)
                .ToDictionary(
                    g => g.Key,
                    g => g.OrderBy(item => item.DisplayOrder).ToList()
                );
            return groupedItems;
        }

        private static List<(string Key, string CategoryText)> CombineTextByGroup(
            Dictionary<string, List<MappingSourceToDestinationDto>> groupedItems)
        {
            // Each group's texts are joined with a single space, in the DisplayOrder set during
            // grouping.
            var result = groupedItems
                .Select(kvp => (
                    Key: kvp.Key,
                    CategoryText: String.Join(" ", kvp.Value
                        .Where(item => !String.IsNullOrWhiteSpace(item.ToSubstitutionText))
                        .Select(item => item.ToSubstitutionText))
                ))
                .ToList();

            return result;
        }

        private static string GetCategoryDescriptionsAndNames(
            List<(string Name, string Description)> categoryAndDescriptions, 
            int maxDescriptionLen)
        {
            // The incoming tuples are named Key and CategoryText, but tuple conversion is
            // positional, so Key becomes Name and CategoryText becomes Description. Descriptions
            // are cut to maxDescriptionLen by the Truncate extension.
            IList<AidlCategory> categories = categoryAndDescriptions.Select(x => new AidlCategory
            {
                CategoryDescription = x.Description.Truncate(maxDescriptionLen), 
                CategoryName = x.Name
            }).ToList();
            if (!categories.Any())
            {
                return null;
            }

            var categoryNameAndDescriptions = new StringBuilder();
            foreach (var category in categories)
            {
                if (categoryNameAndDescriptions.Length > 0)
                {
                    categoryNameAndDescriptions.Append(", ");
                }
                categoryNameAndDescriptions.Append($"{category.CategoryName} [{category.CategoryDescription}]");
            }

            return categoryNameAndDescriptions.ToString();
        }
    }

    /// <summary>
    /// The MaxLength and JsonProperty attributes take effect only where this class is validated or
    /// serialized. Here it just holds values before formatting.
    /// </summary>
    public class AidlCategory
    {
        [MaxLength(50)]
        [JsonProperty("categoryName")]
        public string CategoryName { get; set; }

        [MaxLength(100)]
        [JsonProperty("categoryDescription")]
        public string CategoryDescription { get; set; }
    }
}
