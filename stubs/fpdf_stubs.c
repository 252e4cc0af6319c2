/* Stand-in for the two calls of the original PDF engine that PDFium lacks and the codec makes:
   FPDF_IsSingleImagePage and FPDF_GetPageBox, written over PDFium's own calls. */
#include <string.h>
#include "fpdf_edit.h"
#include "fpdf_transformpage.h"

/* 1 when the page holds one object and that object is an image, else 0. */
int FPDF_IsSingleImagePage(FPDF_PAGE page) {
  return FPDFPage_CountObjects(page) == 1 &&
         FPDFPageObj_GetType(FPDFPage_GetObject(page, 0)) == FPDF_PAGEOBJ_IMAGE;
}

/* The box named ArtBox, BleedBox, CropBox, MediaBox, TrimBox or Default (the trim box), in
   points. A box the page lacks falls back to the crop box, then to the media box, and a page
   without a media box gets its own size. */
void FPDF_GetPageBox(FPDF_PAGE page, const char* name, float* left, float* bottom, float* right,
                     float* top) {
  if (!strcmp(name, "ArtBox") && FPDFPage_GetArtBox(page, left, bottom, right, top)) return;
  if (!strcmp(name, "BleedBox") && FPDFPage_GetBleedBox(page, left, bottom, right, top)) return;
  if ((!strcmp(name, "TrimBox") || !strcmp(name, "Default")) &&
      FPDFPage_GetTrimBox(page, left, bottom, right, top)) return;
  if (strcmp(name, "MediaBox") && FPDFPage_GetCropBox(page, left, bottom, right, top)) return;
  if (FPDFPage_GetMediaBox(page, left, bottom, right, top)) return;
  *left = 0;
  *bottom = 0;
  *right = (float)FPDF_GetPageWidthF(page);
  *top = (float)FPDF_GetPageHeightF(page);
}
