/*
 * Builds the folder-grouped menu of lists for the list editor. It reads rows from the
 * ViewFindTableListEditor view that are shown in the list editor, allow maintenance and are
 * active, sorted by Folder then Name. Each row goes into the FindTableDto group whose folder
 * matches it case-insensitively. Fixed KDB, Demographics and Questionnaire groups are then merged
 * in through the same folder matching. Groups are then sorted by folder and each group's items by
 * title, except the Questionnaire group, which keeps its written order. Each database row also
 * costs one extra query to decide whether it is shown in Angular.
 */
using AppService.Core.Models.Lists;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Security;
using System.Collections.Generic;
using System.Threading.Tasks;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System.Linq;

namespace FrameworkBO.Server.Lists
{
    public class ListEditorService : FrameworkBO.Server.Interfaces.Lists.IListEditorService
    {
        /// <summary>
        /// Entry point; the ObjectContext is passed on as an IObjectContextAsync.
        /// </summary>
        public async Task<IList<FindTableDto>> GetListEditorLists(ObjectContext objectContext)
        {
            return await GetLists(objectContext);
        }

        private async Task<IList<FindTableDto>> GetLists(IObjectContextAsync objectContext)
        {
            IList<FindTableDto> listFindTableDto = new List<FindTableDto>();

            // The fluent call and the two plain AppendCondition calls add to the same qualifier,
            // whose Qualifier property is then used in the fetch.
            var dynamicQualifier = new FluentDynamicQualifier()
                .AppendCondition("ShowInListEditor", DynamicQualifier.ComparisonType.Equals, true);
            dynamicQualifier.AppendCondition("AllowMaintenance", DynamicQualifier.ComparisonType.Equals, true);
            dynamicQualifier.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equals, false);

            // Sorting by Folder then Name means groups are created in folder order and items
            // arrive name-ordered. Both orders are redone after the fixed groups are merged.
            var f1 = new FetchSpecification<ViewFindTableListEditor>
            {
                Qualifier = dynamicQualifier.Qualifier,
                SortOrderings = new[] { new PropertyComparer("Folder", SortDirection.Ascending), new PropertyComparer("Name", SortDirection.Ascending) }
            };

            var query1 = await objectContext.GetObjectsAsync<ViewFindTableListEditor>(f1);

            // Each row is either appended to an existing group or starts a new one; see the row
            // overload of AddFindTable.
            foreach (ViewFindTableListEditor item in query1)
            {
                this.AddFindTable(item, listFindTableDto);
            }

            // Fixed groups are merged after the database rows. If a database folder already
            // matches KDB, Demographics or Questionnaire ignoring case, the fixed items are
            // appended to that group, and its Title and Id stay as built from the database row.
            AddKdbEntries(listFindTableDto);
            AddDemographicsEntries(listFindTableDto);
            AddQuestionnaireEntries(listFindTableDto);

            // Groups are reordered by folder with the default string comparer. OrderBy is stable,
            // so equal folders keep their earlier relative order.
            listFindTableDto = listFindTableDto.OrderBy(x => x.FindTableFolder).ToList();
            foreach (FindTableDto item in listFindTableDto)
            {
                // The check is on the group's Title, not its folder, using an ordinal
                // case-insensitive comparison. Items in the Questionnaire group keep their written
                // order; every other group is sorted by Title. Every group built here has a
                // non-null item list, so the OrderBy always has a list to work on.
                if (!string.Equals(item.Title, "Questionnaire", System.StringComparison.OrdinalIgnoreCase))
                {
                    item.FindTableItems = item.FindTableItems.OrderBy(y => y.Title).ToList();
                }
            }

            return listFindTableDto;
        }

        private void AddFindTable(ViewFindTableListEditor findTableItem, IList<FindTableDto> listFindTableDto)
        {
            if (listFindTableDto == null)
            {
                listFindTableDto = new List<FindTableDto>();
            }

            bool foundFindTableDto = false;
            // Linear scan: the first group whose folder equals the row's Folder under a
            // current-culture case-insensitive comparison gets the item. For example, rows with
            // Folder "Billing" and "billing" share one group, whose folder and title come from
            // whichever row arrived first.
            foreach (FindTableDto findtable in listFindTableDto)
            {
                if (string.Equals(findtable.FindTableFolder, findTableItem.Folder, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    if (findtable.FindTableItems == null)
                    {
                        findtable.FindTableItems = new List<FindTableItemDto>();
                    }
                    findtable.FindTableItems.Add(this.GetNewListEditorItem(findTableItem));
                    foundFindTableDto = true;
                    break;
                }
            }
            // No matching group was found, so a new one is created that already holds this row as
            // its first item.
            if (foundFindTableDto == false)
            {
                listFindTableDto.Add(this.GetNewListEditorDto(findTableItem));
            }
        }

        private FindTableDto GetNewListEditorDto(ViewFindTableListEditor findTableItem)
        {
            FindTableDto ft = new FindTableDto();
            ft.FindTableFolder = findTableItem.Folder;
            // Title keeps the folder's case while the Id uses the lower-cased form. For example,
            // Folder "Billing Codes" gives Id "list_editor_billing codes", because spaces are not
            // replaced in group Ids. A null or whitespace folder gives an empty Title and the Id
            // "list_editor_".
            ft.Title = this.GetFolderName(findTableItem, false);
            ft.Id = "list_editor_" + this.GetFolderName(findTableItem, true);
            ft.FindTableItems = new List<FindTableItemDto>();
            ft.FindTableItems.Add(this.GetNewListEditorItem(findTableItem));
            return ft;
        }

        private string GetFolderName(ViewFindTableListEditor findTableItem, bool returnLowerCase)
        {
            string findTableFolder = string.Empty;
            // Null, empty and whitespace-only folders all give an empty string here. Grouping
            // still compares the raw Folder values, so a null folder and an empty folder form
            // separate groups with the same empty title.
            if (!string.IsNullOrWhiteSpace(findTableItem.Folder))
            {
                findTableFolder = findTableItem.Folder;
                if (returnLowerCase)
                {
                    // ToLower uses the current culture.
                    findTableFolder = findTableFolder.ToLower();
                }
            }
            return findTableFolder;
        }

        private FindTableItemDto GetNewListEditorItem(ViewFindTableListEditor findTableItem)
        {
            // FindControlId comes from the view's Id, and both FindControlDescription and Title
            // come from its Name. For example, Folder "Billing" and Name "Fee Schedule" give Id
            // "list_editor_billing_fee_schedule"; only spaces in the name become underscores.
            return new FindTableItemDto()
            {
                PkUid = findTableItem.PKUid,
                ForeignKeyIndex = findTableItem.ForeignKeyIndex,
                ForeignKeyName = findTableItem.ForeignKeyName,
                FindControlId = findTableItem.Id,
                FindControlDescription = findTableItem.Name,
                Title = findTableItem.Name,
                Id = "list_editor_" + this.GetFolderName(findTableItem, true) + "_" + findTableItem.Name.ToLower().Replace(" ", "_"),
                ShowInAngular = ShowFindTableItemInAngular(findTableItem)
            };
        }

        private void AddKdbEntries(IList<FindTableDto> listFindTableDto)
        {
            // A fixed group of 14 items that do not come from the view. Each has an empty Guid as
            // PkUid, ForeignKeyIndex 3, ForeignKeyName "ListEditorService" and ShowInAngular
            // false. Their Ids are written out rather than built from folder and name.
            var kdb = new FindTableDto()
            {
                FindTableFolder = "KDB",
                Title = "KDB",
                Id = "list_editor_kdb",
                FindTableItems = new List<FindTableItemDto>()
                {
                    new FindTableItemDto()
                    {
                        // ShowInAngular is set directly for these items instead of being looked up
                        // through ListEditorControlLaunchContextFactory.
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomCcSystemSymptom",
                        FindControlDescription = "CC System/Symptom",
                        Title = "CC System/Symptom",
                        Id = "list_editor_kdb_ccsystemSymptom",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomHPICategoryDescription",
                        FindControlDescription = "HPI Category/Description",
                        Title = "HPI Category/Description",
                        Id = "list_editor_kdb_hpicategorydescription",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomCcAndHpiDesigner",
                        FindControlDescription = "CC and Hpi",
                        Title = "CC and HPI Designer",
                        Id = "list_editor_kdb_ccandhpidesigner",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomRosSystemSymptom",
                        FindControlDescription = "ROS System/Symptom",
                        Title = "ROS System/Symptom",
                        Id = "list_editor_kdb_rossystemsymptom",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomRosDesigner",
                        FindControlDescription = "ROS",
                        Title = "ROS Designer",
                        Id = "list_editor_kdb_rosdesigner",
                        ShowInAngular = false
                    },

                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomPeTypeParentSystem",
                        FindControlDescription = "PE Type/Parent System",
                        Title = "PE Type/Parent System",
                        Id = "list_editor_kdb_petypeparentsystem",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomPeParentSystemSystem",
                        FindControlDescription = "PE Parent System/System",
                        Title = "PE Parent System/System",
                        Id = "list_editor_kdb_peparentsystemsystem",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomPeFindingDescription",
                        FindControlDescription = "PE Finding/Description",
                        Title = "PE Finding/Description",
                        Id = "list_editor_kdb_pefindingdescription",
                        ShowInAngular = false
                    },

                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomPeDesigner",
                        FindControlDescription = "PE",
                        Title = "PE Designer",
                        Id = "list_editor_kdb_pedesigner",
                        ShowInAngular = false
                    },

                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomHistoryDesigner",
                        FindControlDescription = "History",
                        Title = "History Designer",
                        Id = "list_editor_kdb_historydesigner",
                        ShowInAngular = false
                    },

                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomHistoryGroupQuestions",
                        FindControlDescription = "History Group/Questions",
                        Title = "History Group/Questions",
                        Id = "list_editor_kdb_historygroupquestions",
                        ShowInAngular = false
                    },

                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomHistoryQuestionsAnswers",
                        FindControlDescription = "History Questions/Answers",
                        Title = "History Questions/Answers",
                        Id = "list_editor_kdb_historyquestionsanswers",
                        ShowInAngular = false
                    },

                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomDynamicProcedureNoteDesigner",
                        FindControlDescription = "Dynamic Procedure Note Designer",
                        Title = "Dynamic Procedure Note Designer",
                        Id = "list_editor_kdb_dynamicprocedurenotedesigner",
                        ShowInAngular = false
                    },

                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomDiagnosisPlanDesigner",
                        FindControlDescription = "Diagnosis Plan Designer",
                        Title = "Diagnosis Plan Designer",
                        Id = "list_editor_kdb_diagnosisplandesigner",
                        ShowInAngular = false
                    }
                }
            };

            // Uses the FindTableDto overload of AddFindTable, which either adds this object itself
            // to the list or copies its items into a matching group.
            AddFindTable(kdb, listFindTableDto);
        }

        private void AddDemographicsEntries(IList<FindTableDto> listFindTableDto)
        {
            // A single-item group. Unlike the KDB and Questionnaire items, this one uses
            // ForeignKeyIndex 1, ForeignKeyName "ListFindControlBehavior" and ShowInAngular true.
            var kdb = new FindTableDto()
            {
                FindTableFolder = "Demographics",
                Title = "Demographics",
                Id = "list_editor_demographics",
                FindTableItems = new List<FindTableItemDto>()
                {
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 1,
                        ForeignKeyName = "ListFindControlBehavior",
                        FindControlId = "CustomInsuranceNetworks",
                        FindControlDescription = "Insurance Networks",
                        Title = "Insurance Networks",
                        Id = "list_editor_demographics_insurance_networks",
                        ShowInAngular = true
                    }
                }
            };

            AddFindTable(kdb, listFindTableDto);
        }

        private void AddQuestionnaireEntries(IList<FindTableDto> listFindTableDto)
        {
            // Three fixed items that keep the order written here, because GetLists skips title
            // sorting for the group titled Questionnaire.
            var questionnaire = new FindTableDto()
            {
                FindTableFolder = "Questionnaire",
                Title = "Questionnaire",
                Id = "list_editor_questionnaire",
                FindTableItems = new List<FindTableItemDto>()
                {
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomQuestionnairesSections",
                        FindControlDescription = "Questionnaires/Sections",
                        Title = "Questionnaires/Sections",
                        Id = "list_editor_kdb_questionnairessections",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomQuestionsAnswers",
                        FindControlDescription = "Questions/Answers",
                        Title = "Questions/Answers",
                        Id = "list_editor_kdb_questionsanswers",
                        ShowInAngular = false
                    },
                    new FindTableItemDto()
                    {
                        PkUid = System.Guid.Empty,
                        ForeignKeyIndex = 3,
                        ForeignKeyName = "ListEditorService",
                        FindControlId = "CustomSectionsQuestions",
                        FindControlDescription = "Questionnaires/Questions",
                        Title = "Sections/Questions",
                        Id = "list_editor_kdb_questionnairesquestions",
                        ShowInAngular = false
                    }
                }
            };
            AddFindTable(questionnaire, listFindTableDto);
        }

        private bool ShowFindTableItemInAngular(ViewFindTableListEditor findTableItem)
        {
            // True when at least one launch-context record has FindControlBehaviorUid equal to the
            // row's PKUid and ListEditorItemImplemented true. The two placeholders take those
            // arguments in order. The query runs through the row's own Context, once per database
            // row.
            return (new ListEditorControlLaunchContextFactory(findTableItem.Context).Find("FindControlBehaviorUid = {0} AND ListEditorItemImplemented = {1}", findTableItem.PKUid, true).Any());
        }

        private void AddFindTable(FindTableDto findTableDto, IList<FindTableDto> listFindTableDto)
        {
            if (listFindTableDto == null)
            {
                listFindTableDto = new List<FindTableDto>();
            }

            bool foundFindTableDto = false;
            foreach (FindTableDto findtable in listFindTableDto)
            {
                // Same current-culture case-insensitive folder match as the row overload. Here all
                // items of the incoming group are copied into the first matching group, and the
                // incoming group's Title and Id are dropped.
                if (string.Equals(findtable.FindTableFolder, findTableDto.FindTableFolder, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    if (findtable.FindTableItems == null)
                    {
                        findtable.FindTableItems = new List<FindTableItemDto>();
                    }
                    foreach (var findTableItem in findTableDto.FindTableItems)
                    {
                        findtable.FindTableItems.Add(findTableItem);
                    }

                    foundFindTableDto = true;
                    break;
                }
            }
            if (foundFindTableDto == false)
            {
                // Otherwise the incoming DTO object itself, with its own item list, becomes a
                // group in the list.
                listFindTableDto.Add(findTableDto);
            }
        }
    }
}
